/*
 * Buff that makes a troop recompute its attack accuracy when it starts and again when it ends. It
 * plays the blinded sound on start for any unit.
 */
using FensaRo.Garrison.Combat;
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat
{
    public class BuffAttackAccuracy : UnitBuff
    {
        public BuffAttackAccuracy()
            : base()
        {
        }

        public override void Execute(UnitBase unit, BuffInfo buff, int sourceId, int skillId)
        {
            base.Execute(unit, buff, sourceId, skillId);
            if (unit is TroopUnit)
                (unit as TroopUnit).updateAttackAccuracy();

            UnitySingleton<SoundManager>.Instance.PlayBuffStateSound(StatusSFX.STATUS_BLINDED, unit.GameObject);
        }

        public override void Finish()
        {
            // base.Finish clears the running flag first, so IsActive is already false when the
            // troop recomputes.
            base.Finish();
            if (owner is TroopUnit)
                (owner as TroopUnit).updateAttackAccuracy();
        }
    }
}
