/*
 * Buff that roots a troop. On start it gives the troop a move command to its own current position
 * and sets IsRooted until Finish clears it. The frozen sound plays for any unit.
 */
using FensaRo.Garrison.Combat;
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat
{
	public class BuffRoot : UnitBuff
	{
        public BuffRoot() : base()
		{
		}

		public override void Execute(UnitBase unit, BuffInfo buff, int sourceId, int skillId)
		{
			// stop moving
            base.Execute(unit, buff, sourceId, skillId);
            // The check is made on unit but the cast on owner; base.Execute has just made them the
            // same object.
            if (unit is TroopUnit)
            {
                (owner as TroopUnit).TroopAI.OnPlayerCommandMove(unit.transform.position);
                (owner as TroopUnit).IsRooted = true;
            }

            UnitySingleton<SoundManager>.Instance.PlayBuffStateSound(StatusSFX.STATUS_FROZEN, unit.GameObject);
        }

		public override void Finish()
		{
            base.Finish();
            if (owner is TroopUnit)
            {
                (owner as TroopUnit).IsRooted = false;
            }
		}
	}
}
