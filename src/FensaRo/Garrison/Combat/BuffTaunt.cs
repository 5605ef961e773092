/*
 * Buff that, each frame while running, makes a troop target the unit that applied the buff. It
 * ends early once that source unit is gone or dead.
 */
using FensaRo.Garrison.Combat;
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat
{
    public class BuffTaunt : UnitBuff
    {
        public BuffTaunt()
            : base()
        {
        }

        public override void Execute(UnitBase unit, BuffInfo buff, int sourceId, int skillId)
        {
            base.Execute(unit, buff, sourceId, skillId);
            
            UnitySingleton<SoundManager>.Instance.PlayBuffStateSound(StatusSFX.STATUS_TAUNTED, unit.GameObject);
        }

        public override void Update()
        {
            base.Update();

            // base.Update can end the buff this same frame, and this check keeps a finished taunt
            // from retargeting.
            if (isRunning)
            {
                // _sourceId is the id passed to Execute, so the taunting unit is looked up again
                // every frame.
                UnitBase attacker = CombatUnitManager.Instance.GetTroopById(_sourceId);
                if (attacker == null || attacker.UnitStats.IsDead)
                    Finish();
                else
                    (owner as TroopUnit).TroopAI.OnPlayerCommandSetTarget(attacker);
            }
        }

        public override void Finish()
        {
            base.Finish();
        }
    }
}
