/*
 * Buff that sets the unit's Invincible flag on start, plays the invisible sound, and clears the
 * flag on Finish. Unlike the troop buffs, it has no troop check.
 */
using FensaRo.Garrison.Combat;
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat
{
	public class BuffInvincible : UnitBuff
	{
        public BuffInvincible() : base()
		{
		}

		public override void Execute(UnitBase unit, BuffInfo buff, int sourceId, int skillId)
		{
            base.Execute(unit, buff, sourceId, skillId);

            unit.Invincible = true;

            UnitySingleton<SoundManager>.Instance.PlayBuffStateSound(StatusSFX.STATUS_INVISIBLE, unit.GameObject);
		}

        public override void Finish()
        {
            base.Finish();
            owner.Invincible = false;
        }
	}
}
