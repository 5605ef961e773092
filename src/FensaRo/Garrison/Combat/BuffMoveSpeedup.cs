/*
 * Buff that makes a troop recompute its move speed when it starts and ends. It serves both
 * speed-up and slow-down, and the sign of the buff value picks the attack-speed sound or the
 * slowed sound. A value of zero plays neither.
 */
using FensaRo.Garrison.Combat;
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat
{
	public class BuffMoveSpeedup : UnitBuff
	{
		public BuffMoveSpeedup() : base()
		{
		}

		public override void Execute(UnitBase unit, BuffInfo buff, int sourceId, int skillId)
		{
            base.Execute(unit, buff, sourceId, skillId);
            if (unit is TroopUnit)
                (unit as TroopUnit).UpdateSpeed();

            // buff_value is the raw fraction added to the speed multiplier, so its sign alone
            // decides the sound.
            if (buff.element.buff_value > 0f)
            {
                UnitySingleton<SoundManager>.Instance.PlayBuffStateSound(StatusSFX.STATUS_ATK_SPEED, unit.GameObject);
            }
            else if (buff.element.buff_value < 0f)
            {
                UnitySingleton<SoundManager>.Instance.PlayBuffStateSound(StatusSFX.STATUS_SLOWED, unit.GameObject);
            }
		}

        public override void Finish()
        {
            base.Finish();
            if (owner is TroopUnit)
                (owner as TroopUnit).UpdateSpeed();
        }
	}
}
