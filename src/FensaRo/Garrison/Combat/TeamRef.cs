namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Team ids: 0 is the NPC team, 1 and 2 the players.
    /// </summary>
    public enum TeamRef
    {
        NEUTRAL_TEAM = 0,
        BLUE_TEAM = 1,
        RED_TEAM = 2
    }
}
