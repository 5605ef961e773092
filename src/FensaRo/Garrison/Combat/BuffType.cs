/*
 * Buff kinds with explicit numbers, so adding members changes no value; NONE is 0, the default.
 */
namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Read from Info_BuffElement.buff_type.
    /// </summary>
    public enum BuffType
    {
        NONE = 0,
        STUN = 1,
        FROZEN = 2,
        SLOW_DOWN = 3,
        MOVE_SPEED = 4,
        ATTACK_SPEED = 5,
        ROOT = 6,
        SILENCE = 7,
        INVICIBLE = 8,
        INVISIBLE = 9,
        TAUNT = 10,
        SKILLCD = 11,
        ACCURACY = 12
    }
}
