using System.Collections.Generic;
using FensaRo.Garrison.Battle.Heroes;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.VisualEffect;
using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Base of every combat unit (troops, castle, towers, resource points): identity in the match,
    /// stats, buffs, skills and the damage and heal entry points. The network result of an attack
    /// reaches a unit through TakeDamage or TakeHeal.
    /// </summary>
    public class UnitBase : MonoBehaviour
    {
        [SerializeField]
        protected TroopAttack troopAttack;

        [SerializeField]
        protected Transform uiAnchor;

        [SerializeField]
        protected Transform[] hitPoints;

        public Skill.Skill[] skills = new Skill.Skill[0];

        public TroopItem m_troopItem;

        public Info_TroopsElement info_TroopsElement;

        /// <summary>
        /// Summed rune attribute values by attribute type.
        /// </summary>
        public Dictionary<int, float> RuneAttrDic = new Dictionary<int, float>();

        protected UnitStats unitStats = new UnitStats();

        protected List<IUnitBuff> buffs = new List<IUnitBuff>();

        protected List<SkillInfo> skillInfos = new List<SkillInfo>();

        protected int networkId;

        protected int teamId;

        protected int itemId;

        protected bool isLocal;

        public int NetworkID { get { return networkId; } }

        public int TeamID { get { return teamId; } }

        public int ItemID { get { return itemId; } }

        public bool IsLocal { get { return isLocal; } }

        public UnitStats UnitStats { get { return unitStats; } }

        public TroopAttack TroopAttack { get { return troopAttack; } }

        public GameObject GameObject { get { return gameObject; } }

        public int Layer { get { return gameObject.layer; } }

        public CombatDamageCalculator DmgCal { get; private set; } = new CombatDamageCalculator();

        public ItemIDRef TroopType
        {
            get
            {
                if (m_troopItem != null && m_troopItem.troopInfo != null)
                    return m_troopItem.TroopType;
                return (ItemIDRef)itemId;
            }
        }

        /// <summary>
        /// The team this unit fights for; null outside a combat scene.
        /// </summary>
        public TeamManager team
        {
            get
            {
                if (CombatManager.Instance == null || CombatManager.Instance.Teams == null)
                    return null;
                if (teamId < 0 || teamId >= CombatManager.Instance.Teams.Length)
                    return null;
                return CombatManager.Instance.Teams[teamId];
            }
        }

        public float MoveSpeed { get; set; }

        public bool Invincible { get; set; }

        public bool Invisible { get; set; }

        public bool Silenced { get; set; }

        public bool IsSelected
        {
            get
            {
                PlayerInputManager input = GetComponent<PlayerInputManager>();
                return input != null && input.IsTroopSelected;
            }
        }

        /// <summary>
        /// Where the unit's UI (formation markers, HUD) is placed; the unit itself without an anchor.
        /// </summary>
        public Transform UIAnchor
        {
            get { return uiAnchor != null ? uiAnchor : transform; }
        }

        protected virtual void Awake()
        {
            if (troopAttack == null)
            {
                troopAttack = GetComponent<TroopAttack>();
            }
            NullCheck();
        }

        /// <summary>
        /// A unit whose speed no buff or rune has set yet moves at its base speed.
        /// </summary>
        protected virtual void Start()
        {
            if (MoveSpeed == 0f)
                MoveSpeed = unitStats.MoveSpeed;
        }

        /// <summary>
        /// Runs the buffs and drops those that have ended.
        /// </summary>
        public virtual void Update()
        {
            if (buffs.Count == 0)
                return;
            foreach (IUnitBuff buff in buffs.ToArray())
            {
                buff.Update();
            }
            buffs.RemoveAll(b => !b.IsActive);
        }

        protected virtual void NullCheck()
        {
            if (skills == null)
            {
                Debug.LogWarning(name + " has no skill list");
                skills = new Skill.Skill[0];
            }
        }

        public virtual void Initialize(bool isLocal, int networkId, int teamId, TroopItem item)
        {
            this.isLocal = isLocal;
            this.networkId = networkId;
            this.teamId = teamId;
            m_troopItem = item;
            itemId = item != null ? item.ItemId : 0;
            if (item != null && item.troopInfo != null)
            {
                info_TroopsElement = item.troopInfo.element;
            }
            foreach (IUnitBuff buff in buffs.ToArray())
            {
                if (buff.IsActive)
                    buff.Finish();
            }
            buffs.Clear();
            Invisible = false;
            Silenced = false;
            InitTeamColor(teamId);
        }

        /// <summary>
        /// The base keeps the list; subclasses hand the entries to their attack and skills.
        /// </summary>
        public virtual void ApplySkillData(List<SkillInfo> infos)
        {
            skillInfos = infos != null ? infos : new List<SkillInfo>();
        }

        /// <summary>
        /// Invincible units take no damage. Listeners of TROOP_TAKE_DAMAGE get the unit id, the
        /// amount, the attacker id and whether this hit killed the unit, and still see the HP from
        /// before the hit in the unit's base info.
        /// </summary>
        public virtual void TakeDamage(float amount, int attackerId, int skillId, bool isCritical = false)
        {
            if (Invincible)
                amount = 0f;
            bool wasAlive = !unitStats.IsDead;
            unitStats.HP_Decrease(amount);
            bool killed = wasAlive && unitStats.IsDead;

            AIBase ai = GetComponent<AIBase>();
            if (ai != null)
                ai.Attacked(attackerId);
            TroopAnimationManager anim = GetComponent<TroopAnimationManager>();
            if (anim != null && anim.animator != null)
                anim.TakeDamage(amount);

            Notification.PostEvent("TROOP_TAKE_DAMAGE", networkId, amount, attackerId, killed);
            OnHpChanged(true);
        }

        public virtual void TakeHeal(float amount, int attackerId, int skillId, bool isCritical = false)
        {
            unitStats.HP_Increase(amount);
            Notification.PostEvent("TROOP_TAKE_HEAL", networkId, -amount, attackerId, false);
            OnHpChanged(false);
        }

        private void OnHpChanged(bool isDamaged)
        {
            if (CombatUnitManager.Instance != null)
            {
                UnitBaseInfo info = CombatUnitManager.Instance.GetTroopBaseInfoById(networkId);
                if (info != null)
                {
                    info.HP = unitStats.CurHp;
                    info.MAXHP = unitStats.MaxHp;
                }
            }
            if (CombatManager.Instance != null && CombatManager.Instance.LocalTeam != null
                && teamId == CombatManager.Instance.LocalTeamId && this is TroopUnit
                && CombatManager.Instance._UI != null && CombatManager.Instance._UI._CombatView != null)
            {
                CombatManager.Instance._UI._CombatView.UpdateTroopHPBar(TroopType, unitStats, isDamaged);
            }
        }

        /// <summary>
        /// Starts the buff a skill row describes. Dead units, buff types this unit cannot take and
        /// types without a buff class are skipped.
        /// </summary>
        public void TakeBuff(BuffInfo info, int attackerId, int skillId)
        {
            if (info == null || info.element == null || unitStats.IsDead)
                return;
            BuffType type = (BuffType)info.element.buff_type;
            if (!UnitBuff.ValidateType(this, type))
                return;
            IUnitBuff buff = UnitBuffFactory.CreateBuff(type);
            if (buff == null)
                return;
            TakeBuff(buff, info, attackerId, skillId);
        }

        public void TakeBuff(IUnitBuff buff, BuffInfo info, int attackerId, int skillId)
        {
            buffs.Add(buff);
            buff.Execute(this, info, attackerId, skillId);
        }

        public float GetRuneValue(int attrType)
        {
            float value;
            return RuneAttrDic.TryGetValue(attrType, out value) ? value : 0f;
        }

        /// <summary>
        /// The skill with this skill id among the skill list, then among every skill object under
        /// the unit (basic attack, death, statue). Null when the unit has none.
        /// </summary>
        public Skill.Skill GetSkill(int skillId)
        {
            foreach (Skill.Skill skill in skills)
            {
                if (skill != null && skill.Info != null && skill.ID == skillId)
                    return skill;
            }
            foreach (Skill.Skill skill in GetComponentsInChildren<Skill.Skill>(true))
            {
                if (skill.Info != null && skill.ID == skillId)
                    return skill;
            }
            return null;
        }

        /// <summary>
        /// Casts skill number skillIndex at a target or point, unless it is missing, cooling down
        /// or blocked by silence.
        /// </summary>
        public void CastSkill(int skillIndex, UnitBase target, Vector3 center)
        {
            if (skillIndex < 0 || skillIndex >= skills.Length)
                return;
            Skill.Skill skill = skills[skillIndex];
            if (skill == null || !skill.CanExecute || skill.CDTime > 0f || unitStats.IsDead)
                return;
            if (Silenced && skill.CanBeBanned)
                return;
            skill.Cast(this, target, center, true, true);
        }

        public virtual void InitTeamColor(int teamId)
        {
            InitTeamColor(CombatManager.Instance == null || teamId == CombatManager.Instance.LocalTeamId);
        }

        /// <summary>
        /// True gives the unit the blue (own team) look, false the red one.
        /// </summary>
        public void InitTeamColor(bool blueTeam)
        {
            foreach (CreateTeamColour colour in GetComponentsInChildren<CreateTeamColour>(true))
            {
                colour.Apply(teamId, blueTeam);
            }
        }

        /// <summary>
        /// Where cast effects start, from the animation's effect triggers; the unit itself when the
        /// index has none.
        /// </summary>
        public Transform GetTriggerPoint(int index)
        {
            TroopAnimationManager anim = GetComponent<TroopAnimationManager>();
            EffectTrigger trigger = anim != null ? anim.GetEffectTrigger(index) : null;
            return trigger != null ? trigger.transform : transform;
        }

        /// <summary>
        /// Where hits on this unit show; the unit itself when the index has none.
        /// </summary>
        public Transform GetHitPoint(int index)
        {
            if (hitPoints != null && index >= 0 && index < hitPoints.Length && hitPoints[index] != null)
                return hitPoints[index];
            return transform;
        }
    }
}
