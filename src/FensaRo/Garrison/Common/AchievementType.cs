namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// The goal an achievement reward counts, as RewardManager.GetAchievementType reads it from
    /// the reward row. The quest view lists the types in this order.
    /// </summary>
    public enum AchievementType
    {
        NA,
        LEVEL,
        GOLDCOLLECTION,
        PVPWIN,
        QMWIN,
        RMWIN,
        PVPCOMBAT,
        QMCOMBAT,
        RMCOMBAT,
        RUNECOLLECTION,
        RUNEIDTOTAL,
        RUNELEGCOLLECTION,
        RUNEUPGTOTAL,
        WEEKLYTOTAL,
        FRIENDTOTAL,
        PVPWEEKLY_RMTOKEN,
        GUILD_P_TOTAL,
        CHESTOPENTOTAL,
        ACCOUNTBIND
    }
}
