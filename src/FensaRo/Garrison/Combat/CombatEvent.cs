namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Notification event names (posted by name through ToString).
    /// </summary>
    public enum CombatEvent
    {
        CASTLE_DAMAGED,
        CLIENT_CASTLE_DESTROYED,
        CLIENT_TROOP_DESTROY
    }
}
