namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Hero stats shown in the tavern and rune forge, one row each in this order.
    /// </summary>
    public enum TavernHeroStatType
    {
        HP,
        ATTACK,
        DEFENSE,
        HEALING,
        RANGE,
        ATTACKSPEED,
        CRITICALDAMAGE,
        CRITICALDAMAGECHANCE,
        MOVESPEED
    }
}
