/*
 * Buff that sets a troop's Silenced flag for its duration and clears it on Finish. The silenced
 * sound plays on start for any unit, but only troops get the flag.
 */
using FensaRo.Garrison.Combat;
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat
{
	public class BuffSilence : UnitBuff
	{
        public BuffSilence()
            : base()
		{
		}

		public override void Execute(UnitBase unit, BuffInfo buff, int sourceId, int skillId)
		{
            base.Execute(unit, buff, sourceId, skillId);
            if (unit is TroopUnit)
            {
                (owner as TroopUnit).Silenced = true;
            }

            UnitySingleton<SoundManager>.Instance.PlayBuffStateSound(StatusSFX.STATUS_SILENCED, unit.GameObject);
		}

		public override void Finish()
		{
            base.Finish();
            // Finish has no unit argument, so it relies on the owner stored by base.Execute.
            if (owner is TroopUnit)
            {
                (owner as TroopUnit).Silenced = false;
            }
		}
	}
}
