namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// The store table's storetype for rune packs and deals.
    /// </summary>
    public enum StoreItemType
    {
        RUNE = 4,
        DEAL = 5,
        direct_deal = DEAL
    }
}
