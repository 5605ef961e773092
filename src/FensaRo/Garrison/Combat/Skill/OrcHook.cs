/*
 * Throws a hook, the first bullet of the fireball base, and drags the hooked target back.
 * OnCastSkill fires it and shows a chain from caster to hook. HitTarget accepts only the first
 * target, picks what is pulled and where it stops, and starts the pull after pullTime. FixedUpdate
 * moves the anchor pullSpeed per physics step until it is close enough or has travelled
 * skill_distance, then places it and finishes.
 */
using UnityEngine;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.VisualEffect;

namespace FensaRo.Garrison.Combat.Skill
{
    public class OrcHook : SkillFireball
    {
        [SerializeField] private float pullSpeed;
        [SerializeField] private ConnectEffect chainPrefab;
        [SerializeField] private float pullTime;

        private ConnectEffect chain;

        private Bullet Hook { get { return bullets[0]; } }
        private bool _isCharging = false;
        private Transform targetTransform;
        private float stopRange;
        private Vector3 startPos;
        private GameObject hookAnchor;

        protected override void OnCastSkill()
        {
            base.OnCastSkill();

            // The chain is created once and reused on later casts.
            if (chain == null)
            {
                chain = Instantiate(chainPrefab);
                chain.transform.SetParent(transform, false);
                chain.gameObject.SetActive(false);
            }

            chain.Connect(owner.GetTriggerPoint(castTrigger), Hook.transform);
            chain.Play();            
        }

        public override bool HitTarget(UnitBase target, int attackId)
        {
            // Any target but the first is ignored and reported as not hit.
            if (target != m_targets[0])
            {
                return false;
            }

            base.HitTarget(target, attackId);

            if (m_targets.Count > 0)
            {
                targetTransform = owner.transform;
                stopRange = owner.UnitStats.BodyRange + target.UnitStats.BodyRange;
            }
            else
            {
                targetTransform = null;
                stopRange = owner.UnitStats.BodyRange * 2f;
            }

            // A dead target is left behind and the hook itself is reeled in instead.
            if (target.UnitStats.IsDead)
            {
                hookAnchor = Hook.gameObject;
            }
            else
            {
                chain.Connect(owner.GetTriggerPoint(castTrigger), target.GetHitPoint(hitTrigger));
                hookAnchor = target.gameObject;
            }

            if (LastTime >= pullTime)
            {
                StartPull();
            }
            else
            {
                // Invoke finds the method by name, so renaming StartPull breaks the delayed pull.
                Invoke("StartPull", pullTime - LastTime);
            }

            return true;
        }

        private void StartPull()
        {
            _isCharging = true;
            // Lifts the first target by one unit and records that as the start point for the
            // skill_distance limit.
            m_targets[0].transform.position += new Vector3(0f, 1.0f, 0f);
            startPos = m_targets[0].transform.position;
        }

        public void FixedUpdate()
        {
            if (!IsRunning)
            {
                return;
            }
            
            if (_isCharging)
            {
                Vector3 hookPos = hookAnchor.transform.position;
                Vector3 targetPos = (targetTransform != null ? targetTransform.position : m_castPos);
                //原始方向
                Vector3 direction = targetPos - hookPos;
                //原始距离（显示在画面上的距离）
                float sqrDistance = direction.sqrMagnitude;
                direction.Normalize();

                // Squared distances avoid square roots. Example: pullSpeed 0.5 and stopRange 1.5
                // keep pulling while the anchor is more than 2 away.
                if (sqrDistance > (pullSpeed + stopRange) * (pullSpeed + stopRange)
                    && (startPos - hookPos).sqrMagnitude < (config.element.skill_distance * config.element.skill_distance))
                {
                    hookAnchor.transform.position = hookPos + direction * pullSpeed;
                }
                else
                {
                    // With y zeroed the final spot sits at the target's height, which drops the
                    // earlier one-unit lift.
                    direction.y = 0;
                    hookAnchor.transform.position = targetPos - direction * stopRange;

                    _isCharging = false;
                    chain.Finish();
                    Finish();
                }
            }
        }
    }
}
