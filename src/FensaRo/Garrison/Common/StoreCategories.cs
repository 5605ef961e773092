namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Store tabs; the value is the tab's index, which the store view's tabs and card parents
    /// follow. ENERGY has no tab and only picks the energy art.
    /// </summary>
    public enum StoreCategories
    {
        DEALS,
        ITEM_DIAMOND,
        ITEM_GOLD,
        ITEM_SOULSTONE,
        RUNES,
        ENERGY
    }
}
