/*
 * Skills are cast in two ways, and both end in the same hit reporting. Apply binds the owner and
 * the skill's row, which sets duration and cooldown. A local cast goes through Cast: it picks
 * targets with FindTargets, gets a damage id from the owner's TroopAttack, then plays the cast at
 * once. A cast made on another client goes through SyncCast with targets and id already known, and
 * plays on the next Update. In both, OnCastSkill calls HitTarget for each target, and each hit
 * sends the damage id to CombatUnitManager.HitUnit. Finish ends the cast effects and resumes the
 * troop AI if the cast paused it; hit effects stay until Stop or SkillBuffComplete.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.VisualEffect;
using UnityEngine;

namespace FensaRo.Garrison.Combat.Skill
{
    /// <summary>
    /// A skill object under a unit. Cast picks the targets, sends the damage request for a local
    /// cast and plays the cast; each target's hit is reported to CombatUnitManager, which applies
    /// the server's result when both have arrived. A skill runs for its duration, then finishes;
    /// its cooldown runs from the cast.
    /// </summary>
    public class Skill : MonoBehaviour
    {
        /// <summary>
        /// Sound cue passed to SoundManager when a cast plays.
        /// </summary>
        [SerializeField]
        protected CombatFX skillFXType = CombatFX.SKILL1;

        /// <summary>
        /// Index of the owner's effect trigger where cast effects start.
        /// </summary>
        [SerializeField]
        protected int castTrigger;

        /// <summary>
        /// Index of the target's hit point where hit effects show.
        /// </summary>
        [SerializeField]
        protected int hitTrigger;

        /// <summary>
        /// Prefab spawned at the owner's trigger point on each cast; its instances are kept in
        /// castEffects and finished when the cast ends.
        /// </summary>
        [SerializeField]
        protected SkillEffect castEffect;

        /// <summary>
        /// Prefab spawned at each hit target's hit point; its instances are kept in hitEffects and
        /// are not cleared by Finish.
        /// </summary>
        [SerializeField]
        protected SkillEffect hitEffect;

        /// <summary>
        /// Whether silence and freeze block this skill.
        /// </summary>
        [SerializeField]
        protected bool canBeBanned = true;

        public CastOperation operation = CastOperation.ONE_TIME;

        /// <summary>
        /// Seconds since the last cast.
        /// </summary>
        public float _CoolDownTimer;

        /// <summary>
        /// Set by Apply. With no row, the skill has no cooldown and sends no damage request, and
        /// FindTargets takes the target it is given.
        /// </summary>
        protected SkillInfo config;

        /// <summary>
        /// Set by Apply, replaced by Cast's caster or SyncCast's caster; Cast falls back to the
        /// parent UnitBase.
        /// </summary>
        protected UnitBase owner;

        protected List<UnitBase> m_targets = new List<UnitBase>();

        /// <summary>
        /// The point chosen for the cast; GetCastCenter uses it unless the release centre is
        /// FRIEND.
        /// </summary>
        protected Vector3 m_selectCenter;

        /// <summary>
        /// Owner's position at cast time, sent with the damage request.
        /// </summary>
        protected Vector3 m_castPos;

        /// <summary>
        /// Links the visual hits to the server's result. It is set by SendDamageRequest from
        /// DamageRequest's return value, by SyncCast, or by SyncDamageId. If a local cast sends no
        /// request, hits carry the previous id.
        /// </summary>
        protected int m_damageId;

        /// <summary>
        /// Seconds the skill runs after its cast (the row's skill_time).
        /// </summary>
        protected float duration;

        protected List<SkillEffect> hitEffects = new List<SkillEffect>();

        private List<SkillEffect> castEffects = new List<SkillEffect>();

        private float cdTimer;

        /// <summary>
        /// Set by a local Cast and cleared by the first SendDamageRequest that goes out. It stays
        /// set when the owner had no TroopAttack, so a later call can still send.
        /// </summary>
        private bool damagePending;

        /// <summary>
        /// Set by SyncCast so OnCastSkill runs in the next Update; Finish clears it, so a replay
        /// finished before that frame shows nothing.
        /// </summary>
        private bool castPending;

        /// <summary>
        /// Remembers that this cast paused the troop AI, so Finish resumes it once.
        /// </summary>
        private bool aiPaused;

        public SkillInfo Info { get { return config; } }

        /// <summary>
        /// Without a row these report ID 0, type DAMAGE and OPPONENT targeting.
        /// </summary>
        public int ID { get { return config != null ? config.element.skill_id : 0; } }

        public SkillType Type { get { return config != null ? config.type : SkillType.DAMAGE; } }

        public SkillTargetType SelectTargetType { get { return config != null ? config.selectTarget : SkillTargetType.OPPONENT; } }

        public SkillTargetType AttackTargetType { get { return config != null ? config.attackTarget : SkillTargetType.OPPONENT; } }

        /// <summary>
        /// How far from its owner the skill reaches.
        /// </summary>
        public float Radius { get { return config != null ? config.element.skill_distance : 0f; } }

        public string IconPath
        {
            get { return config != null && !string.IsNullOrEmpty(config.element.skill_icon) ? config.element.skill_icon : AssetsConst.TEXTURE_EMPTY; }
        }

        /// <summary>
        /// Seconds of cooldown left; 0 when the skill is ready.
        /// </summary>
        public float CDTime { get { return cdTimer; } }

        /// <summary>
        /// 1 when ready, 0 right after a cast.
        /// </summary>
        public float CDPercentage
        {
            get
            {
                // A zero or negative cd_time counts as always ready. Example: cd_time 10 with
                // cdTimer 2.5 gives 1 - 0.25 = 0.75.
                if (config == null || config.element.cd_time <= 0f)
                    return 1f;
                return 1f - cdTimer / config.element.cd_time;
            }
        }

        public bool CanExecute { get { return config != null; } }

        public bool CanBeBanned { get { return canBeBanned; } }

        /// <summary>
        /// True from StartRunning until Finish.
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Seconds since the running cast began.
        /// </summary>
        public float LastTime { get; private set; }

        /// <summary>
        /// Whether the running cast may end once its duration has passed.
        /// </summary>
        protected virtual bool CanFinishByTime { get { return true; } }

        protected virtual void Awake()
        {
            if (m_targets == null)
                m_targets = new List<UnitBase>();
            if (hitEffects == null)
                hitEffects = new List<SkillEffect>();
        }

        protected virtual void Update()
        {
            // Cooldown counts down even while the skill is not running; _CoolDownTimer counts up
            // from the last cast.
            if (cdTimer > 0f)
                cdTimer = Mathf.Max(0f, cdTimer - Time.deltaTime);
            _CoolDownTimer += Time.deltaTime;
            if (!IsRunning)
                return;
            // A replay's visual and hits start here, one frame after SyncCast and before LastTime
            // advances.
            if (castPending)
            {
                castPending = false;
                OnCastSkill();
            }
            LastTime += Time.deltaTime;
            // IsRunning is checked again because OnCastSkill may finish the cast. A duration of 0
            // ends the cast on the first Update; a duration of 1.5 ends it after about 90 frames
            // at 60 fps.
            if (IsRunning && CanFinishByTime && LastTime >= duration)
                Finish();
        }

        /// <summary>
        /// Resets the cooldown, so a skill that was just applied is ready to cast.
        /// </summary>
        public void Apply(SkillInfo info, UnitBase owner)
        {
            config = info;
            this.owner = owner;
            duration = info != null ? info.element.skill_time : 0f;
            cdTimer = 0f;
        }

        /// <summary>
        /// Remote casts replayed through OnCastSkillSync pass false for both flags: the AI is not
        /// paused and no damage request is sent.
        /// </summary>
        public virtual void Cast(UnitBase caster, UnitBase target, Vector3 selectCenter, bool interruptAI = true, bool localCast = true)
        {
            if (caster != null)
                owner = caster;
            if (owner == null)
                owner = GetComponentInParent<UnitBase>();
            if (owner == null)
                return;
            // The running cast finishes first, so its effects end and a paused AI resumes before
            // it may be paused again.
            if (IsRunning)
                Finish();
            m_selectCenter = selectCenter;
            m_castPos = owner.transform.position;
            m_targets = FindTargets(target);
            StartRunning();
            // Only casts that last pause the AI; a cast with duration 0 ends on the next Update.
            if (interruptAI && duration > 0f)
            {
                TroopUnit troop = owner as TroopUnit;
                if (troop != null && troop.TroopAI != null)
                {
                    troop.TroopAI.Pause();
                    aiPaused = true;
                }
            }
            // The request goes out before OnCastSkill so the hits carry the new damage id.
            if (localCast && config != null)
            {
                damagePending = true;
                SendDamageRequest();
            }
            OnCastSkill();
        }

        /// <summary>
        /// Replays a cast another client made; the visual starts on the next frame, after the
        /// caller has handed over everything it knows about the cast.
        /// </summary>
        public virtual void SyncCast(UnitBase caster, Vector3 targetPos, List<UnitBase> targets, int attackId, List<Vector3> targetsPosition)
        {
            // caster is used directly, so it must not be null; the target list is copied, so the
            // caller keeps its own list.
            if (IsRunning)
                Finish();
            owner = caster;
            m_selectCenter = targetPos;
            m_castPos = caster.transform.position;
            m_targets = new List<UnitBase>(targets);
            m_damageId = attackId;
            StartRunning();
            castPending = true;
        }

        /// <summary>
        /// Cooldown and _CoolDownTimer restart at each cast; with no row, cdTimer keeps its value.
        /// </summary>
        private void StartRunning()
        {
            IsRunning = true;
            LastTime = 0f;
            _CoolDownTimer = 0f;
            if (config != null)
                cdTimer = config.element.cd_time;
        }

        /// <summary>
        /// Sends the damage request of the last local cast unless it has gone out already.
        /// </summary>
        public void SendDamageRequest()
        {
            if (!damagePending || owner == null || owner.TroopAttack == null || config == null)
                return;
            damagePending = false;
            // DamageRequest returns the id the hits are later matched by.
            m_damageId = owner.TroopAttack.DamageRequest(m_targets, m_selectCenter, ID, m_castPos, GetTargetsPosition(), true);
        }

        public void SyncDamageId(int damageId)
        {
            m_damageId = damageId;
        }

        protected virtual void OnCastSkill()
        {
            PlayCastingEffect();
            // Sound plays only inside a combat and when the owner has a troop item.
            if (CombatManager.Instance != null && owner.m_troopItem != null)
            {
                SoundManager.Instance.PlayCombatFX(owner, skillFXType, ID, gameObject);
            }
            // Iterates a copy, so HitTarget overrides may change m_targets safely during the loop.
            foreach (UnitBase target in m_targets.ToArray())
            {
                HitTarget(target, m_damageId);
            }
        }

        /// <summary>
        /// Returns false only for a null target. The hit is reported even without a hit effect:
        /// HitUnit applies a server result already waiting under attackId, or records the id as
        /// landed for the result still to come.
        /// </summary>
        public virtual bool HitTarget(UnitBase target, int attackId)
        {
            if (target == null)
                return false;
            if (hitEffect != null)
            {
                SkillEffect effect = SpawnBuff.Spawn(hitEffect.gameObject).GetComponent<SkillEffect>();
                AttachEffect(effect, target.GetHitPoint(hitTrigger));
                PlayEffect(effect, target);
                hitEffects.Add(effect);
            }
            if (CombatUnitManager.Instance != null)
            {
                CombatUnitManager.Instance.HitUnit(target.NetworkID, attackId, ID);
            }
            return true;
        }

        /// <summary>
        /// Hit effects are left running here; Stop or a finished skill buff clears them.
        /// </summary>
        protected virtual void Finish()
        {
            IsRunning = false;
            castPending = false;
            foreach (SkillEffect effect in castEffects)
            {
                if (effect != null)
                    effect.Finish();
            }
            castEffects.Clear();
            if (aiPaused)
            {
                aiPaused = false;
                TroopUnit troop = owner as TroopUnit;
                if (troop != null && troop.TroopAI != null)
                    troop.TroopAI.Resume();
            }
        }

        public void Interrupt()
        {
            if (IsRunning)
                Finish();
        }

        /// <summary>
        /// Ends the cast like Interrupt and also removes the hit effects.
        /// </summary>
        public void Stop()
        {
            Interrupt();
            ClearHitEffects();
        }

        public void ResetCD()
        {
            cdTimer = 0f;
        }

        public void ReduceCDTime(float seconds)
        {
            // Example: 3 seconds left, reduced by 5, gives 0, never a negative value.
            cdTimer = Mathf.Max(0f, cdTimer - seconds);
        }

        /// <summary>
        /// A buff this skill started has ended; once the cast is over its hit effects go too.
        /// </summary>
        public void SkillBuffComplete(UnitBuff buff)
        {
            if (!IsRunning)
                ClearHitEffects();
        }

        public virtual bool IsValidTarget(UnitBase owner, UnitBase unit)
        {
            // Dead units are never valid. With no row or no owner, any living unit is valid.
            // Invisibility only shields units of other teams.
            if (unit == null || unit.UnitStats.IsDead)
                return false;
            if (config == null || owner == null)
                return true;
            bool ally = unit.TeamID == owner.TeamID;
            switch (AttackTargetType)
            {
                case SkillTargetType.SELF_ONLY:
                    return unit == owner;
                case SkillTargetType.ALLIANCE:
                    return ally;
                case SkillTargetType.ALLIANCE_TROOP:
                    return ally && unit is TroopUnit;
                case SkillTargetType.ALLY_BUILDING:
                    return ally && unit is BuildingUnit;
                case SkillTargetType.OPPONENT_TROOP:
                    return !ally && !unit.Invisible && unit is TroopUnit;
                case SkillTargetType.OPPONENT_BUILDING:
                    return !ally && !unit.Invisible && unit is BuildingUnit;
                default:
                    // Any other target type, OPPONENT among them, means a visible unit of another
                    // team.
                    return !ally && !unit.Invisible;
            }
        }

        /// <summary>
        /// Gaps between the two bodies count, so large units are reached sooner.
        /// </summary>
        public bool IsInAttackRange(UnitBase owner, UnitBase unit)
        {
            if (owner == null || unit == null)
                return false;
            // Example: units 5 apart with body ranges 0.5 and 1 leave a gap of 3.5; with Radius 3
            // and attack range 2 the range is 3, so the target is out of reach.
            float range = Mathf.Max(Radius, owner.UnitStats.AttackRange);
            float gap = Vector3.Distance(owner.transform.position, unit.transform.position)
                - owner.UnitStats.BodyRange - unit.UnitStats.BodyRange;
            return gap <= range;
        }

        public bool CanCast(UnitBase caster, UnitBase target, Vector3 position)
        {
            if (config == null || caster == null)
                return false;
            // A ground skill with no target reaches a point within Radius plus the caster's body
            // range.
            if (SelectTargetType == SkillTargetType.GROUND && target == null)
                return Vector3.Distance(caster.transform.position, position) <= Radius + caster.UnitStats.BodyRange;
            return IsValidTarget(caster, target) && IsInAttackRange(caster, target);
        }

        /// <summary>
        /// The chosen target alone, or with an area every valid unit within scope_radius of the
        /// cast centre, narrowed by the area style. The chosen target comes first. A skill without
        /// a row (death, statue) takes the target it is given as it is.
        /// </summary>
        protected virtual List<UnitBase> FindTargets(UnitBase target)
        {
            List<UnitBase> result = new List<UnitBase>();
            if (config == null)
            {
                if (target != null)
                    result.Add(target);
                return result;
            }
            // With no area, the given target is kept only if it is valid.
            if (config.element.scope_radius <= 0f || CombatUnitManager.Instance == null)
            {
                if (target != null && IsValidTarget(owner, target))
                    result.Add(target);
                return result;
            }
            Vector3 center = GetCastCenter();
            float radius = config.element.scope_radius;
            foreach (UnitBase unit in CombatUnitManager.Instance.clientUnitDic.Values)
            {
                if (unit == null || !IsValidTarget(owner, unit))
                    continue;
                // Adding the unit's body range lets a large unit be caught by its edge.
                if (Vector3.Distance(unit.transform.position, center) <= radius + unit.UnitStats.BodyRange)
                    result.Add(unit);
            }
            // FIRST keeps the unit nearest the centre, LOWEST the one with the least HP, RANDOM
            // one at random; any other style keeps them all.
            if (result.Count > 1)
            {
                switch (config.aoeStyle)
                {
                    case SkillAoeType.FIRST:
                        result.Sort((a, b) => Vector3.Distance(a.transform.position, center).CompareTo(Vector3.Distance(b.transform.position, center)));
                        result.RemoveRange(1, result.Count - 1);
                        break;
                    case SkillAoeType.LOWEST:
                        result.Sort((a, b) => a.UnitStats.CurHp.CompareTo(b.UnitStats.CurHp));
                        result.RemoveRange(1, result.Count - 1);
                        break;
                    case SkillAoeType.RANDOM:
                        UnitBase picked = result[CombatManager.Random(0, result.Count)];
                        result.Clear();
                        result.Add(picked);
                        break;
                }
            }
            // The chosen target moves to the front only if it survived the filtering; a target
            // dropped by the area style is not added back.
            if (target != null && result.Remove(target))
                result.Insert(0, target);
            return result;
        }

        /// <summary>
        /// Positions sent with the damage request, one per target; none by default.
        /// </summary>
        protected virtual List<Vector3> GetTargetsPosition()
        {
            return new List<Vector3>();
        }

        public virtual Vector3 GetDefaultCastPosition(UnitBase owner)
        {
            // The point Radius ahead of the owner, along its facing.
            return owner.transform.position + owner.transform.forward * Radius;
        }

        protected Vector3 GetCastCenter()
        {
            // With a FRIEND release centre or no row, the area centres on the owner, and on the
            // selected point only when there is no owner.
            if (config == null || config.releaseCenter == SkillReleaseType.FRIEND)
                return owner != null ? owner.transform.position : m_selectCenter;
            return m_selectCenter;
        }

        protected void PlayCastingEffect()
        {
            if (castEffect == null || owner == null)
                return;
            SkillEffect effect = SpawnBuff.Spawn(castEffect.gameObject).GetComponent<SkillEffect>();
            AttachEffect(effect, owner.GetTriggerPoint(castTrigger));
            PlayEffect(effect, owner);
            castEffects.Add(effect);
        }

        protected void AttachEffect(SkillEffect effect, Transform point)
        {
            // Parenting without keeping world position, then zeroing the local position, puts the
            // effect exactly on the point.
            effect.transform.SetParent(point, false);
            effect.transform.localPosition = Vector3.zero;
        }

        protected void PlayEffect(SkillEffect effect, UnitBase unit)
        {
            // Outside combat the effect always plays; in combat it plays only when the effect
            // manager accepts it for the unit.
            if (CombatManager.Instance == null || CombatManager.Effects.PlayEffectOnUnit(unit, effect))
            {
                effect.Play();
            }
        }

        protected void ClearHitEffects()
        {
            foreach (SkillEffect effect in hitEffects)
            {
                if (effect != null)
                    effect.Finish();
            }
            hitEffects.Clear();
        }
    }
}
