/*
 * Lists the world hub's screens. NA comes first, so it is the default value zero; the rest take
 * consecutive values in declared order, so reordering them changes their numbers.
 */
namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// The world hub's screens; WorldManager.PushNext switches between them.
    /// </summary>
    public enum WorldStage
    {
        NA,
        LOADING,
        INTRO,
        MAIN,
        STORE,
        QUESTS,
        LEADERBOARD,
        EVENTS,
        PROFILE,
        SETTINGS,
        TAVERN,
        DAILYREWARD,
        FRIEND,
        GUILD,
        PRECOMBAT,
        MAILBOX,
        ACHIEVEMENT,
        MATCHMAKING,
        REWARD,
        CAMPAIGN,
        BOSS,
        RUNE,
        TUTORIALSELECTION,
        RANKING,
        RECONNECT
    }
}
