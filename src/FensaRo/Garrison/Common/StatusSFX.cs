namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Buff and debuff state sounds; the names are the sound switch values.
    /// </summary>
    public enum StatusSFX
    {
        STATUS_ATK_SPEED,
        STATUS_BLINDED,
        STATUS_FROZEN,
        STATUS_INVISIBLE,
        STATUS_SILENCED,
        STATUS_SLOWED,
        STATUS_STUNNED,
        STATUS_TAUNTED
    }
}
