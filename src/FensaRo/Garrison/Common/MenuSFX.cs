namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Menu sounds; SoundManager uses the names as the sound switch values.
    /// </summary>
    public enum MenuSFX
    {
        MENU_BUTTON_POSITIVE,
        MENU_BUTTON_NEGATIVE,
        MENU_BUTTON_BACK,
        MENU_BUTTON_BUILDING,
        MENU_TAB_1,
        MENU_TAB_2,
        MENU_START,
        MENU_VS,
        MENU_BOLT,
        MENU_BUY_SELL,
        MENU_COLLECT_REWARD,
        MENU_UPGRADE_ITEM,
        MENU_HERO_PORTRAIT,
        MENU_HERO_SELECT,
        MENU_HERO_REMOVE,
        MENU_RUNE_TAB,
        MENU_RUNE_SELECT,
        MENU_RUNE_GENERAL,
        MENU_RUNE_EQUIP,
        MENU_RUNE_COMBINE,
        MENU_RUNE_IDENTIFY
    }
}
