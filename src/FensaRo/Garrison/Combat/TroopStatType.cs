namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Runs 0 to n-1 in the order of SingleTroopStat.TroopStats.
    /// </summary>
    public enum TroopStatType
    {
        TROOPKILL,
        TROOPDEATH,
        TROOPDAMAGE,
        TROOPHEAL
    }
}
