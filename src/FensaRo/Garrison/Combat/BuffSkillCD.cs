/*
 * Buff that, on start, passes its buff value to ReduceCDTime for each of a troop's skills. It has
 * no Finish override, so when its timer runs out only the base bookkeeping runs.
 */
using FensaRo.Garrison.Combat;
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat
{
	public class BuffSkillCD : UnitBuff
	{
        public BuffSkillCD()
            : base()
		{
		}

		public override void Execute(UnitBase unit, BuffInfo buff, int sourceId, int skillId)
		{
			base.Execute(unit, buff, sourceId, skillId);
            if (unit is TroopUnit)
            {
                for (int i = 0; i < unit.skills.Length; i++)
                {
                    unit.skills[i].ReduceCDTime(buff.element.buff_value);
                }
            }
		}
	}
}
