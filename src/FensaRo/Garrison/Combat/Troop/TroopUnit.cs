/*
 * Drives a single troop in combat. Initialize loads troop stats, rune totals and per-unit copies
 * of its skill prefabs. ApplySkillData then hands skill data to the attack component and the
 * skills and, in some combat types, builds damage formula objects from rune values. Damage and
 * heal handlers apply the source skill's buffs or debuffs depending on whether the attacker shares
 * this team, and Die stops the AI, the attack and all buffs. Freeze, Stun, Teleport and
 * NavMeshAgentEnabled coordinate the AI, local avoidance, animation and the agent/obstacle pair,
 * sharing the IsFrozen flag that CanMove reads, while Respawn restores health, sensors, cooldowns
 * and speed on the same object.
 */
using FensaRo.Garrison.Combat.Skill;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Data.Skills;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace FensaRo.Garrison.Combat.Troop
{
    public class TroopUnit : UnitBase
    {
        [Header("Component Reference")]
        [SerializeField]
        private LocalAvoidenceAI localAvoidenceAI;

        [SerializeField]
        private TroopAnimationManager animManager;

        [SerializeField]
        private NavMeshAgent navMeshAgent;

        [SerializeField]
        private NavMeshObstacle obstacle;

        [SerializeField]
        private TroopAI troopAI;

        [SerializeField]
        private TroopMovement movement;

        [SerializeField]
        private PlayerInputManager playerInputManager;

        [SerializeField]
        private CapsuleCollider bodyRangeCollider;

        public Transform stomackBone;

        [Header("Skill Reference, Dynamic")]
        [SerializeField]
        private Skill.Skill death;

        /// <summary>
        /// Replaced by a per-unit clone in LoadSkillAssets; in quick matches Respawn stops it if it
        /// is still running.
        /// </summary>
        public Skill.Skill statue;

        /// <summary>
        /// Holder object for the stun visual. It stays null until the asset load in LoadSkillAssets
        /// calls back, so Initialize and Stun check it before use.
        /// </summary>
        private GameObject stunEffect;

        private UnitUIManager _troopUI;

        /// <summary>
        /// Nesting count for Freeze and UnFreeze; the unit only thaws when the count drops back to
        /// zero.
        /// </summary>
        private int freezeCount;

        /// <summary>
        /// Damage formula objects keyed by skill id, filled by ApplySkillData; only the first entry
        /// for each id is kept.
        /// </summary>
        public Dictionary<int, FensaRo.Garrison.Data.Skills.Skill> NMSkillDic = new Dictionary<int, FensaRo.Garrison.Data.Skills.Skill>();
        public LocalAvoidenceAI LocalAvoidenceAI
        {
            get { return localAvoidenceAI; }
        }

        public TroopAnimationManager TroopAnimationManager
        {
            get { return animManager; }
        }

        public NavMeshAgent NavMeshAgent
        {
            get { return navMeshAgent; }
        }

        public TroopAI TroopAI
        {
            get { return troopAI; }
        }
        public TroopMovement TroopMovement
        {
            get { return movement; }
        }
        public float RespawnTime { get; set; }

        /// <summary>
        /// Looked up among this object's children on first use and cached; Initialize reads it
        /// before LoadSkillAssets runs.
        /// </summary>
        public UnitUIManager TroopUI
        {
            get
            {
                if (_troopUI == null)
                {
                    _troopUI = GetComponentInChildren<UnitUIManager>();
                }
                return _troopUI;
            }
        }

        /// <summary>
        /// Keeps the NavMeshObstacle opposite to the agent. Turning the agent off takes effect at
        /// once, while turning it on is deferred through ActiveNavmeshAgent by two end-of-frame
        /// waits, with the obstacle already off.
        /// </summary>
        public bool NavMeshAgentEnabled
        {
            get { return navMeshAgent.enabled; }
            set
            {
                if (obstacle != null)
                {
                    obstacle.enabled = !value;
                }
                // Cancels a pending deferred enable, so setting true and then false within those
                // two frames leaves the agent off. This string overload only stops coroutines
                // started by name, which is how ActiveNavmeshAgent is started.
                StopCoroutine("ActiveNavmeshAgent");
                if (!value)
                {
                    navMeshAgent.enabled = false;
                }
                else if (navMeshAgent.enabled == false)
                {
                    // An enable is only scheduled when the agent is actually off; setting true
                    // while it is already on just disables the obstacle.
                    StartCoroutine("ActiveNavmeshAgent");
                }
            }
        }

        public bool CanCastSkill
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Must run before ApplySkillData, because it fills RuneAttrDic and info_TroopsElement,
        /// which ApplySkillData reads.
        /// </summary>
        public override void Initialize(bool isLocal, int networkId, int teamId, TroopItem item)
        {
            base.Initialize(isLocal, networkId, teamId, item);

            // Remote copies have their PlayerInputManager component destroyed; local ones keep it.
            if (!isLocal)
            {
                Destroy(playerInputManager);
            }
            // Stats are applied first because the collider radius, attack interval and stun height
            // below are all read from them.
            unitStats.ApplyTroopData(item);

            info_TroopsElement = item.troopInfo.element;

            LoadRuneAttribute();

            bodyRangeCollider.radius = UnitStats.BodyRange;
            troopAttack.AttackInterval = this.UnitStats.AttackInterval;
            troopAttack.Accuracy = 1F;
            animManager.Resume();
            troopAI.enabled = true;

            // On a repeat Initialize the stun holder already exists and is moved to the new body
            // range. On the first call it is still null, and the load callback places it instead.
            // With BodyRange 0.5 the effect sits 1 unit up.
            if (stunEffect != null)
            {
                stunEffect.transform.localPosition = Vector3.up * unitStats.BodyRange * 2F;
            }

            TroopUI.InitTeamColors(teamId);
            troopAI.SetTroopUI(TroopUI);

            LoadSkillAssets();
        }

        public virtual void OnDisable()
        {
            // Only these two troop types have their walk sound stopped when the object is
            // disabled.
            if (TroopType == ItemIDRef.BEACON ||
                TroopType == ItemIDRef.DIVINER)
            {
                UnitySingleton<SoundManager>.Instance.StopWalkSound(gameObject);
            }
        }

        /// <summary>
        /// Swaps each serialized skill, the death skill and the statue reference for a clone
        /// parented to this unit, so each unit works on its own instances. It then starts an
        /// asynchronous load of the stun effect.
        /// </summary>
        private void LoadSkillAssets()
        {
            base.Awake();

            for (int i = 0; i < skills.Length; i++)
            {
                skills[i] = GameObject.Instantiate(skills[i]);
                skills[i].transform.SetParent(transform, false);
            }
            if (death != null)
            {
                death = GameObject.Instantiate(death);
                death.transform.SetParent(transform, false);
            }

            if (statue != null)
            {
                statue = GameObject.Instantiate(statue);
                statue.transform.SetParent(transform, false);
            }

            // The callback builds a holder two body ranges above the unit, puts the loaded effect
            // at the holder's origin and hides it until Stun shows it.
            UnitySingleton<AssetsMgr>.Instance.LoadAsset<GameObject>("PFB_StunEffectA", delegate (UnityEngine.Object obj, bool result)
            {
                stunEffect = new GameObject("StunEffect");
                stunEffect.transform.parent = transform;
                stunEffect.transform.localPosition = Vector3.up * unitStats.BodyRange * 2F;
                GameObject effect = Instantiate(obj as GameObject);
                effect.transform.parent = stunEffect.transform;
                effect.transform.localPosition = Vector3.zero;
                stunEffect.SetActive(false);

            }, this);
        }

        /// <summary>
        /// Logs warnings rather than throwing, so a misconfigured prefab still runs.
        /// </summary>
        protected override void NullCheck()
        {
            base.NullCheck();
            if (TroopType == 0)
            {
                Debug.LogWarning(name + " is missing TroopType");
            }

            if (animManager == null ||
                navMeshAgent == null ||
                troopAI == null ||
                movement == null ||
                troopAttack == null)
            {
                Debug.LogWarning(name + " is missing component reference");
            }
        }

        /// <summary>
        /// The base call applies the damage and IsDead is read afterwards. A killing hit therefore
        /// reports the death to CombatManager and runs Die instead of applying any buffs.
        /// </summary>
        public override void TakeDamage(float amount, int attackerId, int skillId, bool isCritical = false)
        {
            base.TakeDamage(amount, attackerId, skillId, isCritical);
            if (unitStats.IsDead)
            {
                CombatManager.Instance.OnTroopDead(networkId);
                Die();
            }
            else
            {
                SkillInfo skillInfo = GarrisonSingleton<SkillManager>.Instance.GetSkillById(skillId);
                var buffs = skillInfo.buffList;
                var debuffs = skillInfo.debuffList;
                UnitBaseInfo targetBaseInfo = CombatUnitManager.Instance.GetTroopBaseInfoById(attackerId);
                // An attacker on this team applies the skill's buffList, and anyone else applies
                // its debuffList; for example, an ally's skill landing here applies only its
                // buffs.
                if (targetBaseInfo.TeamID == teamId)
                {
                    foreach (var b in buffs)
                    {
                        TakeBuff(b, attackerId, skillId);
                    }
                }
                else
                {
                    foreach (var debuff in debuffs)
                    {
                        TakeBuff(debuff, attackerId, skillId);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same buff/debuff choice by attacker team as TakeDamage, but has no death check.
        /// </summary>
        public override void TakeHeal(float amount, int attackerId, int skillId, bool isCritical = false)
        {
            base.TakeHeal(amount, attackerId, skillId, isCritical);
            SkillInfo skillInfo = GarrisonSingleton<SkillManager>.Instance.GetSkillById(skillId);
            var buffs = skillInfo.buffList;
            var debuffs = skillInfo.debuffList;
            UnitBaseInfo targetBaseInfo = CombatUnitManager.Instance.GetTroopBaseInfoById(attackerId);
            if (targetBaseInfo.TeamID == teamId)
            {
                foreach (var b in buffs)
                {
                    TakeBuff(b, attackerId, skillId);
                }
            }
            else
            {
                foreach (var debuff in debuffs)
                {
                    TakeBuff(debuff, attackerId, skillId);
                }
            }
        }

        /// <summary>
        /// Stops the AI and the attack before casting the death skill on this unit at its position,
        /// then clears the UI selection and finishes every active buff.
        /// </summary>
        private void Die()
        {
            this.TroopAI.Stop();
            troopAttack.Stop();
            CombatManager.Effects.ClearAllEffectsFromUnit(this);
            death.Cast(this, this, transform.position, true, true);
            TroopUI.OnPlayerUnSelected();
            foreach (IUnitBuff buff in buffs)
            {
                buff.Finish();
            }
        }

        /// <summary>
        /// Each call increments freezeCount and pauses animation, AI, attack and avoidance, then
        /// interrupts every skill that has Info set. Calls are meant to be paired with UnFreeze.
        /// </summary>
        public void Freeze()
        {
            freezeCount++;
            animManager.Pause();
            if (troopAI != null)
            {
                troopAI.enabled = false;
                troopAI.Stop();
            }
            troopAttack.Stop();
            localAvoidenceAI.enabled = false;
            IsFrozen = true;

            foreach (var skill in skills)
            {
                if (skill.Info != null)
                {
                    skill.Interrupt();
                }
            }
        }

        public void UnFreeze()
        {
            // Two Freeze calls followed by one UnFreeze leave the count at 1, so the unit stays
            // frozen until the second UnFreeze.
            freezeCount--;
            if (freezeCount > 0)
            {
                return;
            }
            animManager.Resume();
            if (troopAI != null)
            {
                troopAI.enabled = true;
                troopAI.ResetAI();
            }
            localAvoidenceAI.enabled = true;
            IsFrozen = false;
        }

        /// <summary>
        /// Works like Freeze but has no counter. It plays the stun animation instead of pausing,
        /// and shows the stun effect once it is loaded; a single UnStun reverses it.
        /// </summary>
        public void Stun()
        {
            if (troopAI != null)
            {
                troopAI.enabled = false;
                troopAI.Stop();
            }
            troopAttack.Stop();
            localAvoidenceAI.enabled = false;
            animManager.Play(AnimState.Stun);
            IsFrozen = true;
            if (stunEffect != null)
            {
                stunEffect.SetActive(true);
            }
            foreach (var skill in skills)
            {
                if (skill.Info != null)
                {
                    skill.Interrupt();
                }
            }
        }

        public void UnStun()
        {
            if (troopAI != null)
            {
                troopAI.enabled = true;
                troopAI.ResetAI();
            }
            localAvoidenceAI.enabled = true;
            animManager.Play(AnimState.Idle);
            IsFrozen = false;
            if (stunEffect != null)
            {
                stunEffect.SetActive(false);
            }
        }

        /// <summary>
        /// Turns the agent off directly so the transform is moved while no agent is driving it.
        /// </summary>
        public void Teleport(Vector3 destination)
        {
            bool agentEnabled = NavMeshAgentEnabled;
            navMeshAgent.enabled = false;
            transform.position = destination;
            // An agent that was enabled is switched back on immediately, bypassing the deferred
            // enable. Otherwise the property setter runs with false, which turns the obstacle on
            // and cancels any pending enable.
            if (agentEnabled)
            {
                navMeshAgent.enabled = true;
            }
            else
            {
                NavMeshAgentEnabled = agentEnabled;
            }
        }

        public bool IsFrozen
        {
            get;
            private set;
        }

        public bool IsRooted
        {
            get;
            set;
        }

        /// <summary>
        /// False while rooted, frozen or stunned, since Stun also sets IsFrozen.
        /// </summary>
        public bool CanMove
        {
            get
            {
                return !(IsRooted || IsFrozen);
            }
        }

        /// <summary>
        /// Reuses the existing object and assigns it a new network id.
        /// </summary>
        public void Respawn(int networkId)
        {
            bodyRangeCollider.enabled = true;
            // Outside quick matches the object is reactivated, with a spawn sound at the team's
            // castle for every type except foot soldiers. In quick matches it is not reactivated
            // here; only a running statue skill is stopped.
            if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type != CombatType.QUICKMATCH)
            {
                gameObject.SetActive(true);
                if (TroopType != ItemIDRef.FOOTSOLDIER)
                {
                    UnitySingleton<SoundManager>.Instance.PlaySpawnSound(CombatManager.Instance.Teams[TeamID].Castle.gameObject);
                }
            }
            else
            {
                if (statue != null && statue.IsRunning)
                {
                    statue.Stop();
                }
            }
            this.TroopAI.ResetAI();
            if (troopAI != null)
            {
                troopAI.enabled = true;
            }

            // Adds the missing HP to bring the unit to full; for example, MaxHp 100 and CurHp 30
            // add 70.
            unitStats.HP_Increase(unitStats.MaxHp - unitStats.CurHp);

            animManager.Resume();
            animManager.Play(AnimState.Idle);
            this.networkId = networkId;
            TroopUI.gameObject.SetActive(true);
            IsFrozen = false;
            // Sensor radii are reset from the current attack and view ranges.
            this.TroopAI.AttackSensorManager.SetAttackSensorRadius(this.UnitStats.AttackRange);
            this.TroopAI.ViewSensorManager.SetViewSensorRadius(this.UnitStats.ViewRange);
            // For network id 12 on team 1 the name becomes "[id12][team1]" followed by the troop
            // type.
            string name = string.Format("[id{0}][team{1}]{2}", networkId, teamId, TroopType.ToString());
            this.name = name;

            foreach (var skill in skills)
            {
                skill.ResetCD();
            }

            // Recomputes movement speed from the buffs still in the list.
            UpdateSpeed();

            Debug.LogWarning(String.Format("Respawn {0}", name));
        }



        /// <summary>
        /// infos[0] configures the basic attack, and infos[1] onward go to skills[0] onward in
        /// order; infos beyond the skill count are ignored. With four infos and two skills,
        /// infos[1] and infos[2] are applied and the loop breaks at i = 3.
        /// </summary>
        public override void ApplySkillData(List<SkillInfo> infos)
        {
            base.ApplySkillData(infos);


            troopAttack.ApplySkillData(infos[0]);
            for (int i = 1; i < infos.Count; i++)
            {
                if (i > skills.Length)
                {
                    break;
                }
                skills[i - 1].Apply(infos[i], this);
            }

            // Formula setup only runs for quick match, casual and campaign combat; other types
            // stop after the skill data above.
            if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.QUICKMATCH || UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.CASUAL || UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.CAMPAIGN)
            {
                float hplus = 0;
                float attdefplus = 0;
                float healing = 0;
                float healingPcr = 0;
                float atkPc = 0;
                float accuracy_pc = 0;
                float block_pc = 0;
                float critChance = 0;
                float critDmgPctChance = 0;
                float defPc = 0;
                float resist = 0;


                // TryGetValue leaves a local at 0 when its key is absent, so rune types the troop
                // lacks contribute nothing.
                RuneAttrDic.TryGetValue(5, out hplus);
                RuneAttrDic.TryGetValue(2, out attdefplus);
                RuneAttrDic.TryGetValue(1, out healing);
                RuneAttrDic.TryGetValue(6, out healingPcr);
                RuneAttrDic.TryGetValue(13, out atkPc);
                RuneAttrDic.TryGetValue(10, out accuracy_pc);
                RuneAttrDic.TryGetValue(9, out block_pc);
                RuneAttrDic.TryGetValue(11, out critChance);
                RuneAttrDic.TryGetValue(12, out critDmgPctChance);
                RuneAttrDic.TryGetValue(3, out resist);
                RuneAttrDic.TryGetValue(4, out defPc);

                // Only PVE with MatchType.STANDARD scales base def by qmdefratio; every other case
                // passes the raw def.
                if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.QUICKMATCH && UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MatchType.STANDARD)
                {
                    var archRatio = GarrisonSingleton<GameSettingsManager>.Instance.Settings.qmdefratio;
                    DmgCal.init(GarrisonSingleton<GameSettingsManager>.Instance.Settings.defformula, GarrisonSingleton<GameSettingsManager>.Instance.Settings.deffactor, (float)info_TroopsElement.def * archRatio, defPc, resist, info_TroopsElement.healing, accuracy_pc, block_pc);
                }
                else
                {
                    DmgCal.init(GarrisonSingleton<GameSettingsManager>.Instance.Settings.defformula, GarrisonSingleton<GameSettingsManager>.Instance.Settings.deffactor, (float)info_TroopsElement.def, defPc, resist, info_TroopsElement.healing, accuracy_pc, block_pc);
                }

                // Builds one formula object for each skill info, from the skill's table row at its
                // level, the troop's base stats and the rune totals read above.
                foreach (SkillInfo skillInfo in infos)
                {
                    Info_TroopsElement troopsElement = info_TroopsElement;
                    Info_Skill info_Skill = GarrisonSingleton<SkillManager>.Instance.GetInfo_SkillByIdAndLevel(skillInfo.element.skill_id, skillInfo.element.skill_level);
                    FensaRo.Garrison.Data.Skills.Skill skillE = new FensaRo.Garrison.Data.Skills.Skill();
                    skillE.init(info_Skill.skill_id, info_Skill.dmg_formula, info_Skill.crit_formula, info_Skill.damage_coefficient, info_Skill.e_damage_coefficient, (float)troopsElement.atk, troopsElement.healing, troopsElement.critdmgpct, troopsElement.critchance, hplus, attdefplus, healing, healingPcr, atkPc, accuracy_pc, block_pc, critChance, critDmgPctChance, info_Skill.cd_time);
                    // When two infos share a skill id only the first is stored, and entries from
                    // an earlier ApplySkillData call are kept.
                    if (!NMSkillDic.ContainsKey(info_Skill.skill_id))
                    {
                        NMSkillDic.Add(info_Skill.skill_id, skillE);
                    }
                }
            }
        }

        //compute final attr value
        private void LoadRuneAttribute()
        {
            // Cleared first so a repeated Initialize does not add rune values twice.
            RuneAttrDic.Clear();

            // Sums every attribute of every equipped rune, and then of every rune word, by
            // attribute type; two runes each giving 5 to the same type store 10. Null runes and
            // null rune words are skipped.
            if (m_troopItem != null && m_troopItem.runes.Length > 0)
            {
                foreach (RuneItem item in m_troopItem.runes)
                {
                    if (item == null || item.rune == null)continue;
                    List<FensaRo.Garrison.Data.Runes.RuneAttribute> attriList = item.rune.GetAttributes();
                    foreach (FensaRo.Garrison.Data.Runes.RuneAttribute sof in attriList)
                    {
                        int attrtype = (int)GarrisonSingleton<RunesManager>.Instance.GetAttrTypeByID(sof.AttrID);
                        if (RuneAttrDic.ContainsKey(attrtype))
                        {
                            RuneAttrDic[attrtype] += sof.Value;
                        }
                        else
                        {
                            RuneAttrDic.Add(attrtype, sof.Value);
                        }
                    }
                }

            }

            if (m_troopItem != null && m_troopItem.runeWords.Count > 0)
            {
                foreach (FensaRo.Garrison.Data.Runes.RuneWord drw in m_troopItem.runeWords)
                {
                    if (drw == null)continue;
                    List<FensaRo.Garrison.Data.Runes.RuneAttribute> attriList = drw.GetAttributes();
                    foreach (FensaRo.Garrison.Data.Runes.RuneAttribute sor in attriList)
                    {
                        int attrtype = (int)GarrisonSingleton<RunesManager>.Instance.GetAttrTypeByID(sor.AttrID);
                        if (RuneAttrDic.ContainsKey(attrtype))
                        {
                            RuneAttrDic[attrtype] += sor.Value;
                        }
                        else
                        {
                            RuneAttrDic.Add(attrtype, sor.Value);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The base move speed with move-speed buffs applied, plus the base speed times the rune
        /// value for key 33. If the buffs leave a base of 4 unchanged and the rune value is 0.25,
        /// the result is 5. The result is pushed to the agent.
        /// </summary>
        public void UpdateSpeed()
        {

            //recalculate speed from buffs
            var buffsForSpeed = buffs.FindAll(b => b.Type == BuffType.MOVE_SPEED);  //recalculate speed
            MoveSpeed = UnitBuff.CalculateBuffsValue(unitStats.MoveSpeed, buffsForSpeed);
            MoveSpeed += unitStats.MoveSpeed * GetRuneValue(33);
            NavMeshAgent.speed = MoveSpeed;
        }

        public void UpdateAttackSpeed()
        {
            // Buffs scale a neutral multiplier of 1 and the attack interval is divided by it, so
            // 1.25 turns a 2 s interval into 1.6 s.
            float AttackIntervalMultiplier = UnitBuff.CalculateBuffsValue(1, buffs, BuffType.ATTACK_SPEED);
            // A zero multiplier is replaced by 0.01 to avoid dividing by zero, which turns a 2 s
            // base into a 200 s interval.
            if (AttackIntervalMultiplier == 0)
            {
                AttackIntervalMultiplier = 0.01f;
            }
            troopAttack.AttackInterval = this.UnitStats.AttackInterval / AttackIntervalMultiplier;
        }

        public void updateAttackAccuracy()
        {
            // Starts from 1, the same accuracy Initialize sets, and applies accuracy buffs to it.
            float accuracy = UnitBuff.CalculateBuffsValue(1, buffs, BuffType.ACCURACY);

            troopAttack.Accuracy = accuracy;


        }

        /// <summary>
        /// Waits for two end-of-frame points before turning the agent on; it is started and stopped
        /// by name from NavMeshAgentEnabled.
        /// </summary>
        private IEnumerator ActiveNavmeshAgent()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            navMeshAgent.enabled = true;
        }

        public bool ShowPath = false;

        /// <summary>
        /// When ShowPath is set and the agent is enabled and not stopped, draws its current path.
        /// Each corner gets a red sphere of the agent's radius, joined by yellow lines raised one
        /// unit.
        /// </summary>
        void OnDrawGizmos()
        {
            if (!navMeshAgent.enabled)
                return;
            if (navMeshAgent.isStopped)
                return;
            if (!ShowPath)
                return;
            var path = navMeshAgent.path;
            for (int i = 0; i < path.corners.Length; i++)
            {
                var p = path.corners[i];
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(p, navMeshAgent.radius);
                if (i < path.corners.Length - 1)
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawLine(p + Vector3.up, path.corners[i + 1] + Vector3.up);
                }

            }
        }
    }
}
