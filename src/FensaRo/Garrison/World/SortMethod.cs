namespace FensaRo.Garrison.World
{
    /// <summary>
    /// Rune inventory orders, stepped through by the sort button.
    /// </summary>
    public enum SortMethod
    {
        RARITY_HIGH_THEN_LEVEL_HIGHFIRST,
        RARITY_HIGHFIRST,
        RARITY_LOWFIRST,
        LEVEL_HIGHFIRST,
        LEVEL_LOWFIRST
    }
}
