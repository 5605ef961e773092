namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// What a building on the world map opens when tapped.
    /// </summary>
    public enum BuildingType
    {
        NONE,
        STORE,
        EVENTS,
        TAVERN,
        QUEST,
        RUNEFORGE,
        MAILBOX,
        CACHEBOX,
        LEADERBOARD,
        FRIENDS,
        GUILDS,
        COMBAT_PVP,
        COMBAT_QUICKMATCH,
        COMBAT_PVP_WEEKLY_RANKEDMATCH,
        COMBAT_CAMPAIGN
    }
}
