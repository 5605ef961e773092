/*
 * Sprays in front of the caster, damaging each target and knocking troop targets back. Knockback
 * end points live in knockBackDest, keyed by network ID: GetTargetsPosition fills it by raycasting
 * each push, and SyncCast refills it from positions received with the cast.
 */
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Garrison.VisualEffect;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat.Troop;

namespace FensaRo.Garrison.Combat.Skill
{
    public class FireSpewer : Skill
    {
        private Dictionary<int, Vector3> knockBackDest = new Dictionary<int, Vector3>();

        public override void SyncCast(UnitBase caster, Vector3 targetPos, List<UnitBase> targets, int attackId, List<Vector3> targetsPosition)
        {
            base.SyncCast(caster, targetPos, targets, attackId, targetsPosition);

            knockBackDest.Clear();
            // targets and targetsPosition are paired by index and must be the same length; a
            // repeated network ID makes Add throw.
            for (int i = 0; i < targets.Count; i++)
            {
                knockBackDest.Add(targets[i].NetworkID, targetsPosition[i]);
            }
        }

        protected override void OnCastSkill()
        {
            PlayCastingEffect();

            if (CombatManager.Instance != null)
            {
                FensaRo.Garrison.Common.SoundManager.Instance.PlayCombatFX(owner, skillFXType, ID, gameObject);
            }

            owner.transform.LookAt(m_selectCenter);

            // The buff type 36 debuff drives the knockback; without it targets are hit but not
            // pushed.
            BuffInfo buffInfo = config.debuffList.Find(b => b.element.buff_type == 36);

            foreach (UnitBase target in m_targets)
            {
                // Each troop target needs an entry in knockBackDest here, or the lookup throws.
                if (target is TroopUnit && buffInfo != null)
                {
                    (target as TroopUnit).TakeBuff(new BuffKnockBack(knockBackDest[target.NetworkID], 8f),
                                    buffInfo,
                                    owner.NetworkID,
                                    ID);
                }
                HitTarget(target, m_damageId);
            }
        }

        protected override List<Vector3> GetTargetsPosition()
        {
            // Old destinations are cleared first, so with no knockback debuff both the map and the
            // list stay empty.
            knockBackDest.Clear();
            List<Vector3> result = new List<Vector3>();

            BuffInfo buffInfo = config.debuffList.Find(b => b.element.buff_type == 36);
            if (buffInfo == null)
            {
                return result;
            }

            for (int i = 0; i < m_targets.Count; i++)
            {
                UnitBase target = m_targets[i];

                // The push points from caster to selected center and keeps its vertical part.
                Vector3 direction = (m_selectCenter - owner.transform.position).normalized;

                Vector3 pos1 = target.transform.position + direction * buffInfo.element.buff_value;
                RaycastHit[] raycastHits = Physics.RaycastAll(target.transform.position, direction, buffInfo.element.buff_value, LayerConst.Masks.TroopAndObstacles);
                if (raycastHits != null && raycastHits.Length > 0)
                {
                    float distance = buffInfo.element.buff_value;
                    foreach (RaycastHit hit in raycastHits)
                    {
                        // Each hit shortens the push to the hit distance minus the target's body
                        // range, never below 0. Example: buff_value 5, a hit at 3 and body range 1
                        // give 2.
                        distance = Mathf.Min(distance, Mathf.Max(0, hit.distance - target.UnitStats.BodyRange));
                    }
                    pos1 = target.transform.position + direction * distance;
                }

                // result stays index-aligned with m_targets.
                result.Add(pos1);
                knockBackDest.Add(target.NetworkID, pos1);
            }

            return result;
        }

        /// <summary>
        /// Default aim is skill_distance straight ahead of the caster's facing.
        /// </summary>
        public override Vector3 GetDefaultCastPosition(UnitBase owner)
        {
            return owner.transform.position + owner.transform.forward * config.element.skill_distance;
        }
    }
}
