namespace FensaRo.Garrison.World
{
    /// <summary>
    /// The hero detail panels; the value is the panel's and its tab's index.
    /// </summary>
    public enum TavernInfoPanelType
    {
        STATS,
        SKILLS,
        RUNES,
        BIO,
        FRAGMENTS
    }
}
