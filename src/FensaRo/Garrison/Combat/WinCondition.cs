namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// How a campaign level is won.
    /// </summary>
    public enum WinCondition
    {
        DESTROY_CASTLE,
        KILL_ALL,
        KILL_UNIT
    }
}
