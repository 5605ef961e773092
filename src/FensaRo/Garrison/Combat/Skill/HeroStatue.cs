/*
 * Turns the caster troop into a statue: Cast makes the duration unbounded, sets the idle
 * animation, lowers HP by its whole current value and turns off the nav agent, and OnCastSkill
 * freezes the troop and attaches the hit effect to the first target.
 */
using UnityEngine;
using FensaRo.Garrison.VisualEffect;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat.Troop;

namespace FensaRo.Garrison.Combat.Skill
{
    public class HeroStatue : Skill
    {
        public override void Cast(UnitBase caster, UnitBase target, Vector3 selectCenter, bool interruptAI, bool localCast)
        {
            base.Cast(caster, target, selectCenter, interruptAI, localCast);
            duration = float.PositiveInfinity;

            TroopUnit troop = owner as TroopUnit;
            TroopAnimationManager animationManager = troop.GetComponent<TroopAnimationManager>();
            animationManager.Play(AnimState.Idle);
            animationManager.Play("Idle", 0.5f);
            // Steps the animation once immediately by this frame's delta time.
            animationManager.UpdateAnimation(Time.deltaTime);

            troop.UnitStats.HP_Decrease(troop.UnitStats.CurHp);
            troop.NavMeshAgentEnabled = false;
        }

        protected override void OnCastSkill()
        {
            (owner as TroopUnit).Freeze();

            if (hitEffect != null)
            {
                SkillEffect effect = SpawnBuff.Spawn(hitEffect.gameObject).GetComponent<SkillEffect>();
                // Needs at least one target in m_targets.
                AttachEffect(effect, m_targets[0].GetHitPoint(hitTrigger));
                PlayEffect(effect, m_targets[0]);
                hitEffects.Add(effect);
            }
        }
    }
}
