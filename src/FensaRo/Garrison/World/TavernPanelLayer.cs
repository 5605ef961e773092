namespace FensaRo.Garrison.World
{
    /// <summary>
    /// Which layer of the tavern is on top.
    /// </summary>
    public enum TavernPanelLayer
    {
        HeroSelection,
        HeroSummary,
        RuneCompare,
        RuneEquip
    }
}
