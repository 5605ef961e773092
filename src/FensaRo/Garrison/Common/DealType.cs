namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Kind of a store deal, given by its loot table's lockboxid (info_loottable.json). The order
    /// matches the deal art in StoreArtAsset.productSprites.
    /// </summary>
    public enum DealType
    {
        MoneyPackage = 300,
        RunePackage = 301,
        BeginnerMisPackage = 302,
        AdvancedMisPackage = 303,
        GoldBundle = 304,
        SoulstoneBundle = 305
    }
}
