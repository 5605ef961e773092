namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Argument positions of the CASTLE_DAMAGED event that CastleUnit posts.
    /// </summary>
    public enum CastleDamageEventInfo
    {
        NETWORK_ID,
        TEAM_ID,
        CUR_CASTLE_HP,
        MAX_CASTLE_HP,
        DAMAGE
    }
}
