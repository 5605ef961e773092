/*
 * Overrides Cast with an empty body and never calls base.Cast, so casting does nothing.
 */
using UnityEngine;
using FensaRo.Garrison.VisualEffect;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat.Troop;

namespace FensaRo.Garrison.Combat.Skill
{
    public class NullEffectSkill : Skill
    {
        public override void Cast(UnitBase caster, UnitBase target, Vector3 selectCenter, bool interruptAI = true, bool localCast = true)
        {
        }
    }
}
