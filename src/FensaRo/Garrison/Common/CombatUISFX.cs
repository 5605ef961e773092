namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Combat HUD sounds; the names are the sound switch values.
    /// </summary>
    public enum CombatUISFX
    {
        COMBAT_HEROSELECT_2
    }
}
