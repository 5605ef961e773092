namespace FensaRo.Garrison.World
{
    /// <summary>
    /// The tavern's hero filter tabs; the value is the tab's index.
    /// </summary>
    public enum TavernRoleType
    {
        All,
        Tank,
        DPS,
        Support,
        Building
    }
}
