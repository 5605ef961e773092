namespace FensaRo.Utils
{
    /// <summary>
    /// An event of the game's own (GarrisonEvent codes).
    /// </summary>
    public abstract class GarrisonNMEvent : NMEvent
    {
    }
}
