/*
 * Launches the caster on a jump arc to the selected point, then deals the landing damage and
 * blast. OnCastSkill records the start point, distance and launch velocity and starts the running
 * effect. FixedUpdate then moves the caster one velocity step per physics tick until
 * UpdatePosition detects landing, snaps it to the end point and calls Finish, which uses the
 * effect copies made in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Garrison.VisualEffect;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat.Skill
{
    public class ExplosiveExit : Skill
    {
        [SerializeField] private float teleportTime;
        [SerializeField] private float shockTime;
        [SerializeField] private float speed;
        [SerializeField] private SkillEffect effectExit;
        [SerializeField] private SkillEffect effectRunning;
        [SerializeField] private SkillEffect effctBlast;

        public float gravity;

        private Vector3 originPos;
        private bool isFlying;
        private float m_distant;
        private Vector3 m_speed;
        private SkillEffect teleportGateOut;

        private UnitBase _target;

        /// <summary>
        /// Each serialized effect reference is replaced by an inactive copy with no parent, so the
        /// effects stay where placed instead of following the caster.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            effectExit = Instantiate(effectExit);
            effectExit.transform.SetParent(null, false);
            effectExit.gameObject.SetActive(false);

            effectRunning = Instantiate(effectRunning);
            effectRunning.transform.SetParent(null, false);
            effectRunning.gameObject.SetActive(false);

            teleportGateOut = Instantiate(effectRunning);
            teleportGateOut.transform.SetParent(null, false);
            teleportGateOut.gameObject.SetActive(false);

            effctBlast = Instantiate(effctBlast);
            effctBlast.transform.SetParent(null, false);
            effctBlast.gameObject.SetActive(false);
        }

        protected override void OnCastSkill()
        {
            PlayCastingEffect();
            if (CombatManager.Instance != null)
            {
                FensaRo.Garrison.Common.SoundManager.Instance.PlayCombatFX(owner, skillFXType, ID, gameObject);
            }
            isFlying = true;
            originPos = transform.position;

            Vector3 dif = m_selectCenter - owner.transform.position;
            m_distant = dif.magnitude;
            dif.y = 0f;
            dif.Normalize();

            // t is the number of physics steps to the top of the arc, about half the steps needed
            // to cover m_distant, and vy = gravity * t brings the rise to zero there. Example:
            // distance 10 and speed 2 give 2.5, so t = 3 and vy = 3 * gravity.
            int t = Mathf.CeilToInt(0.5f * m_distant / speed);
            float vy = gravity * t;
            // Velocity is in world units per FixedUpdate, not per second; the caster's nav agent
            // stays off until landing while the transform is moved by hand.
            m_speed = new Vector3(speed * dif.x, vy, speed * dif.z);

            (owner as TroopUnit).NavMeshAgentEnabled = false;

            AttachEffect(effectRunning, owner.GetTriggerPoint(castTrigger));
            PlayEffect(effectRunning, owner);

            effectExit.transform.position = owner.transform.position;
            effectExit.Play();
        }

        private void FixedUpdate()
        {
            if (isFlying)
            {
                // Gravity is subtracted before moving, so the first step rises by (t - 1) *
                // gravity.
                m_speed.y -= gravity;
                UpdatePosition();
            }
        }

        private void UpdatePosition()
        {
            Vector3 pos = owner.transform.position;
            pos += m_speed;
            Vector3 tmp = pos - originPos;
            tmp.y = 0f;
            // Landing is when the horizontal offset from originPos reaches m_distant (compared
            // squared) or the next position is at or below y = 0.
            if (tmp.sqrMagnitude >= (m_distant * m_distant) || pos.y <= 0)
            {
                Vector3 dif = m_speed;
                dif.y = 0f;
                dif.Normalize();

                // Places the caster exactly m_distant along the horizontal heading at height 0,
                // dropping any overshoot from the last step.
                owner.transform.position = new Vector3(originPos.x + m_distant * dif.x, 0f, originPos.z + m_distant * dif.z);
                Finish();
                isFlying = false;

                (owner as TroopUnit).NavMeshAgentEnabled = true;
            }
            else
            {
                owner.transform.position = pos;
            }
        }

        /// <summary>
        /// The unit held in _target is accepted before the base rules are checked.
        /// </summary>
        public override bool IsValidTarget(UnitBase owner, UnitBase unit)
        {
            if (unit == _target)
            {
                return true;
            }
            return base.IsValidTarget(owner, unit);
        }

        /// <summary>
        /// After base.Finish, a damage request listing the caster itself is sent unless it is
        /// invincible, and every stored target is hit with m_damageId before the blast plays at the
        /// cast center.
        /// </summary>
        protected override void Finish()
        {
            base.Finish();

            if (!owner.Invincible)
            {
                int attackId = owner.TroopAttack.DamageRequest(new List<UnitBase>() { owner },
                                                                m_selectCenter,
                                                                config.element.skill_id,
                                                                m_castPos,
                                                                GetTargetsPosition(),
                                                                false);
                if (CombatUnitManager.Instance != null)
                {
                    CombatUnitManager.Instance.HitUnit(owner.NetworkID, attackId, ID);
                }
            }

            foreach (UnitBase target in m_targets)
            {
                HitTarget(target, m_damageId);
            }

            effctBlast.transform.parent = null;
            effctBlast.transform.position = GetCastCenter();
            effctBlast.Play();

            effectRunning.Finish();
        }
    }
}
