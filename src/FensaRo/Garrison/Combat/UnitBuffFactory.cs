/*
 * Maps a buff type to a new buff object, with some types sharing a class. FROZEN and STUN both
 * give BuffStun, which tells them apart by the stored type. SLOW_DOWN and MOVE_SPEED both give
 * BuffMoveSpeedup, which reacts to the sign of its value. Knock-back and over-time buffs take
 * constructor arguments and are not created here.
 */
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat
{
    public class UnitBuffFactory
    {
        public static IUnitBuff CreateBuff(BuffType type)
        {
            switch (type)
            {
                case BuffType.INVICIBLE:
                    return new BuffInvincible();
                case BuffType.FROZEN:
                case BuffType.STUN:
                    return new BuffStun();
                case BuffType.SLOW_DOWN:
                case BuffType.MOVE_SPEED:
                    return new BuffMoveSpeedup();
                case BuffType.ATTACK_SPEED:
                    return new BuffAttackSpeed();
                case BuffType.ROOT:
                    return new BuffRoot();
                case BuffType.SKILLCD:
                    return new BuffSkillCD();
                case BuffType.SILENCE:
                    return new BuffSilence();
                case BuffType.INVISIBLE:
                    return new BuffInvisible();
                case BuffType.TAUNT:
                    return new BuffTaunt();
                case BuffType.ACCURACY:
                    return new BuffAttackAccuracy();
                // Any type not listed, NONE included, returns null, and callers must handle that.
                default:
                    return null;
            }
        }
    }   
}
