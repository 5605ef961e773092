namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Rank groups, lowest first. The names match the rank table's nameentry without its "__"
    /// prefix, and the value is the group's page in the ranking view.
    /// </summary>
    public enum RankLevel
    {
        BRONZE,
        SILVER,
        GOLD,
        PLATINUM,
        DIAMOND,
        MASTER,
        CHALLENGER
    }
}
