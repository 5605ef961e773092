/*
 * Buff that stuns or freezes a troop, depending on the buff type. It shortens its duration by the
 * matching rune value, and on Finish it undoes the same state by reading the stored type.
 */
using FensaRo.Garrison.Combat;
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat
{
	public class BuffStun : UnitBuff
	{
        public BuffStun()
            : base()
		{
		}

		public override void Execute(UnitBase unit, BuffInfo buff, int sourceId, int skillId)
		{
			// stop moving
            base.Execute(unit, buff, sourceId, skillId);
            if (unit is TroopUnit)
            {
                if (buff.element.buff_type == (int)BuffType.FROZEN)
                {
                    // At this point mTimer holds the full duration, so the rune value acts as a
                    // fraction: duration 4 with rune value 0.25 becomes 3.
                    mTimer -= mTimer * unit.GetRuneValue((int)RuneType.FreezeTimeReduce);

                    (owner as TroopUnit).Freeze();
                }
                else
                {
                    mTimer -= mTimer * unit.GetRuneValue((int)RuneType.StunTimeReduce);

                    (owner as TroopUnit).Stun();
                }
            }

            UnitySingleton<SoundManager>.Instance.PlayBuffStateSound(StatusSFX.STATUS_STUNNED, unit.GameObject);
		}

		public override void Finish()
		{
			// Begin running again
            base.Finish();
            if (owner is TroopUnit)
            {
                // Finish reads _info because it has no buff argument. FROZEN unfreezes the troop,
                // and every other type unstuns it.
                if (_info.element.buff_type == (int)BuffType.FROZEN)
                    (owner as TroopUnit).UnFreeze();
                else
                    (owner as TroopUnit).UnStun();
            }
		}
	}
}
