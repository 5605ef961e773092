namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Leaderboard tabs; the value is the tab's index.
    /// </summary>
    public enum LeaderboardUIType
    {
        PVP,
        QUICKMATCH,
        BOSS
    }
}
