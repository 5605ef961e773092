namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// The goal of a daily or weekly quest, as RewardManager.GetQuestType reads it from the reward
    /// row (ASSAULT is the ranked mode). The quest view lists the types in this order.
    /// </summary>
    public enum QuestType
    {
        NA,
        DAILY_PVPWIN,
        DAILY_PVPCOMBAT,
        DAILY_QMWIN,
        DAILY_QMCOMBAT,
        DAILY_ASSAULTWIN,
        DAILY_ASSAULTCOMBAT,
        WEEKLY_PVPTOTAL,
        WEEKLY_PVPCOMBAT,
        WEEKLY_QMWIN,
        WEEKLY_QMCOMBAT,
        WEEKLY_ASSAULTTOTAL,
        WEEKLY_ASSAULTCOMBAT
    }
}
