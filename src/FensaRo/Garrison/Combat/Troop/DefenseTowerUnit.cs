/*
 * Defense tower building that spawns foot soldiers both on a timer and from a player button, and
 * turns troop item, skill and rune data into combat values. Awake makes sure a SpawnFootSoldier
 * skill instance exists under the spawn point, and Start wires or hides the button depending on
 * whether the tower belongs to the local team. StartSpawnFS or StartSpawnTutorialFS then schedule
 * SpawnFootsoldier by name through InvokeRepeating. Each frame, Update advances the button
 * cooldown fill and turns the button on or off from the skill's limit and mana checks. Initialize
 * must run before ApplySkillData, because ApplySkillData reads the troop element that Initialize
 * loads.
 */
using FensaRo.Garrison.Combat.Skill;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data.Skills;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat.Troop
{
    public class DefenseTowerUnit : BuildingUnit
    {
        #region INSPECTOR

        public GameObject trygon;

        [Header("Manual Setup")]

        public Transform FootSoldierSpawnPoint;

        [SerializeField]
        private Button spawnFootSoldierButton;

        [SerializeField]
        private Image spawnFootSoldierButtonImage;

        [SerializeField]
        private SpawnFootSoldier spawnFsSkillPrefab;

        [Header("Skills, Dynamic Reference")]

        [SerializeField]
        private SpawnFootSoldier spawnFsSkill;

        [Header("Temp Materials")]

        [SerializeField]
        private MeshRenderer towerMesh;

        [SerializeField]
        private Material[] teamMaterials;

        #endregion

        /// <summary>
        /// Filled by ApplySkillData with one damage-calculation Skill per skill id. Dictionary.Add
        /// throws on a repeated id, so each id can be added only once over the tower's lifetime.
        /// </summary>
        public Dictionary<int, FensaRo.Garrison.Data.Skills.Skill> NMSkillDic = new Dictionary<int, FensaRo.Garrison.Data.Skills.Skill>();
        
        /// <summary>
        /// Length of the button cooldown in seconds. BtnCDUpdate compares the accumulated frame
        /// time against it.
        /// </summary>
        private float fsBtnCd = 10f;


        /// <summary>
        /// Returns true is user clicked on spawn button recently
        /// </summary>
        public bool IsFootSoldierButtonInCD { get; private set; }
       

        #region Helper Functions


        /// <summary>
        /// Player press Spawn FootSoldier Button.
        /// Since skills are subscribed to these events, they will auto cast the active skill.
        /// </summary>
        public void OnSpawnFootSoldierBtnClick()
        {

            // A click during cooldown is ignored completely. The flag is cleared only by
            // BtnCDUpdate once fsBtnCd seconds have passed.
            if (IsFootSoldierButtonInCD)
            {
                return;
            }

            if (spawnFsSkill != null)
            {
                // The skill is cast with no caster and no target, only the tower's position.
                spawnFsSkill.Cast(null, null, this.transform.position);
            }

            // The cooldown starts even when there is no skill instance, so the button still goes
            // into its refill animation.
            IsFootSoldierButtonInCD = true;
        }

        #endregion

        #region Unity Callback

        protected override void Awake()
        {

            base.Awake();
            
            // The Instantiate step runs only when the inspector left the dynamic reference empty.
            // In that case one copy of the prefab is made per tower.
            if (this.spawnFsSkill == null)
            {
                this.spawnFsSkill = GameObject.Instantiate<SpawnFootSoldier>(this.spawnFsSkillPrefab);
                if (this.spawnFsSkill == null)
                {
                    Debug.LogWarning("Missing spawnFsSkill");
                }
                else
                {
                    // Passing false keeps the prefab's local transform, so the skill sits at the
                    // spawn point's local offset instead of keeping its world position.
                    this.spawnFsSkill.transform.SetParent(this.FootSoldierSpawnPoint, false);
                }
            }

        }

        /// <summary>
        /// Only the local AI will initiate the spawn footsoldier command.
        /// This function will be called from unity class RepeatInvoke() pattern.
        /// </summary>
        private void SpawnFootsoldier()
        {

            // Dead towers stop spawning even though InvokeRepeating keeps calling this method. The
            // spawn also waits until a GameRoom exists.
            if (this.unitStats.IsDead || GameRoom.Instance == null)
            {
                return;
            }
            
            // A tower of another team returns here unless a robot is playing or the match is
            // casual. Otherwise every client would spawn for every tower.
            if (CombatManager.Instance.LocalTeamId != this.TeamID
                && !GameRoom.Instance.IsRobotPlaying
                && UnitySingleton<GameFlow>.Instance._CombatSettings.Type != CombatType.CASUAL)
            {
                return;
            }

            // Casual matches spawn through the team request and then run the callback given to
            // StartSpawnTutorialFS. They do this only when an offline engine is present. All other
            // modes cast the skill with the tower as caster.
            if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.CASUAL)
            {
                if (UnitySingleton<NetworkManager>.Instance.offlineEngine != null)
                {
                    team.ReqSpawnTowerFootSoldier(spawnFsSkill.transform.position);
                    FootsoldierSpawnAction.Invoke();
                }
            }
            else
            {
                spawnFsSkill.Cast(this, null, this.transform.position);
            }
        }

        /// <summary>
        /// Assigned only by StartSpawnTutorialFS.
        /// </summary>
        private Action FootsoldierSpawnAction;
        protected override void Start()
        {
            base.Start();

            // Only the local team's tower keeps a clickable spawn button; the button is hidden on
            // all other towers.
            if (this.TeamID != GameRoom.Instance.LocalTeamId)
            {
                this.spawnFootSoldierButton.gameObject.SetActive(false);
            }
            else
            {
                this.spawnFootSoldierButton.onClick.AddListener(this.OnSpawnFootSoldierBtnClick);
            }
        }

        public void StartSpawnFS()
        {
            // The method is found by its string name, so renaming SpawnFootsoldier silently stops
            // spawning. The first spawn waits one full fscd interval.
            this.InvokeRepeating("SpawnFootsoldier", GarrisonSingleton<GameSettingsManager>.Instance.Settings.fscd, GarrisonSingleton<GameSettingsManager>.Instance.Settings.fscd);
        }
        public void StartSpawnTutorialFS(Action spawnAction)
        {
            FootsoldierSpawnAction = spawnAction;
            // Unlike StartSpawnFS, the first spawn happens immediately (delay 0) and then repeats
            // every fscd seconds.
            this.InvokeRepeating("SpawnFootsoldier", 0, GarrisonSingleton<GameSettingsManager>.Instance.Settings.fscd);
        }
        #endregion

        #region FSM

        /// <summary>
        /// Seconds of cooldown that have passed since the last spawn click. BtnCDUpdate resets it
        /// to 0 when the cooldown ends.
        /// </summary>
        private float elapsedTime;

        public override void Update()
        {
            base.Update();
            this.BtnCDUpdate();
            this.BtnVisualUpdate();
        }

        private void BtnCDUpdate()
        {
            if (this.IsFootSoldierButtonInCD)
            {

                // The image fill shows cooldown progress. For example, with fsBtnCd 10 and 2.5
                // seconds elapsed, the fill is 0.25. When elapsedTime reaches 10 the fill snaps to
                // 1 and the flag clears. Time is added before dividing, so the fill lags the clock
                // by one frame.
                if (this.elapsedTime >= this.fsBtnCd)
                {
                    this.elapsedTime = 0;
                    this.IsFootSoldierButtonInCD = false;
                    this.spawnFootSoldierButtonImage.fillAmount = 1;
                }
                else
                {
                    this.elapsedTime += Time.deltaTime;
                    float p = this.elapsedTime / this.fsBtnCd;
                    this.spawnFootSoldierButtonImage.fillAmount = p;
                }

            }
        }

        /// <summary>
        /// Caches the last state given to ButtonSwitch so the button is changed only on
        /// transitions. It starts false, so the first frame with enough mana and room below the
        /// limit enables the button.
        /// </summary>
        private bool fsBtnEnabled;

        private void BtnVisualUpdate()
        {
            if (!this.IsLocal)
            {
                return;
            }

            if (this.spawnFsSkill == null)
            {
                return;
            }

            // The button is enabled only while the skill is under its spawn limit and has
            // sufficient mana. Either condition failing disables it.
            if (!this.spawnFsSkill.IsReachLimit() && this.spawnFsSkill.IsManaSufficient())
            {
                if (!this.fsBtnEnabled)
                {
                    this.fsBtnEnabled = true;
                    this.ButtonSwitch(true);
                }
            }
            else
            {
                if (this.fsBtnEnabled)
                {
                    this.fsBtnEnabled = false;
                    this.ButtonSwitch(false);
                }
            }
        }


        private void ButtonSwitch(bool enable)
        {
            this.spawnFootSoldierButton.interactable = enable;

            var c = this.spawnFootSoldierButtonImage.color;
            // A disabled button keeps its colour and is drawn at 25% alpha. An enabled button is
            // fully opaque.
            float m = enable ? 1f : 0.25f;
            this.spawnFootSoldierButtonImage.color = new Color(c.r, c.g, c.b, m);
        }
        #endregion
        
        #region IUnitStatus


        public override void TakeDamage(float amount, int attackerId, int skillId, bool isCritical)
        {
            base.TakeDamage(amount, attackerId, skillId, isCritical);

            // The under-attack announcer plays for the local team on every hit, including the
            // lethal one.
            if (teamId == CombatManager.Instance.LocalTeam.TeamId)
            {
                UnitySingleton<SoundManager>.Instance.PlayAnnouncerSound(AnnouncerVO.UNDER_ATTACK);
            }

            if (unitStats.IsDead)
            {
                // Destroy runs before CombatManager learns of the death, so overtime bookkeeping
                // and effects happen first.
                Destroy();

                CombatManager.Instance.OnTroopDead(this.networkId);

                /// Local Side: Troop destroy
                Notification.PostEvent(CombatEvent.CLIENT_TROOP_DESTROY.ToString(), this.networkId, this.teamId);
            }
        }

        public void Destroy()
        {
            if (this.teamId == CombatManager.Instance.LocalTeam.TeamId)
            {
                // During overtime, the tower is recorded in its own team's OvertimeDestroyedTowers
                // list. The local team is reached through LocalTeam; any other team is looked up
                // by id.
                if (CombatManager.Instance.IsOvertime())
                {
                    CombatManager.Instance.LocalTeam.OvertimeDestroyedTowers.Add(this);
                }
                UnitySingleton<SoundManager>.Instance.PlayAnnouncerSound(AnnouncerVO.ALLYTOWER_DESTROY);
            }
            else
            {
                if (CombatManager.Instance.IsOvertime())
                {
                    CombatManager.Instance.GetTeamManagerById(this.teamId).OvertimeDestroyedTowers.Add(this);
                }
                UnitySingleton<SoundManager>.Instance.PlayAnnouncerSound(AnnouncerVO.ENEMYTOWER_DESTROY);
            }
            UnitySingleton<SoundManager>.Instance.PlayCombatFX(this, CombatFX.DESTROY, 0, this.gameObject);
            SetBuildingStates(BuildingState.Destroy);
        }

        #endregion IUnitStatus

        public override void Initialize(bool isLocal, int networkId, int teamId, TroopItem item)
        {
            base.Initialize(isLocal, networkId, teamId, item);

            this.unitStats.ApplyTroopData(item);

            // The element is fetched by item id and the level currently held in unitStats.
            // ApplySkillData later reads its def, healing, atk and crit fields.
            this.info_TroopsElement = GarrisonSingleton<TroopsManager>.Instance.GetTroopElementByIdAndLevel(this.itemId, this.unitStats.Level);

            this.troopAttack.AttackInterval = this.UnitStats.AttackInterval;
            // Tower attacks use a fixed accuracy of 1 instead of a value from the troop data.
            this.troopAttack.Accuracy = 1.0f;
            // The tower must carry a TowerAI component on the same GameObject, since its attack
            // range is set here.
            TowerAI tAi = GetComponent<TowerAI>();
            tAi.AttackRange = this.unitStats.AttackRange;
            SetBuildingStates(BuildingState.Normal);
        }
        public override void ApplySkillData(List<SkillInfo> infos)
        {
            base.ApplySkillData(infos);

            // The first skill info always configures the basic attack, so infos needs at least one
            // entry. Entry i (i ≥ 1) goes to skills[i - 1]. Once i passes skills.Length, the loop
            // stops and any extra infos are ignored.
            troopAttack.ApplySkillData(infos[0]);
            for (int i = 1; i < infos.Count; i++)
            {
                if (i > skills.Length) break;
                skills[i - 1].Apply(infos[i], this);
            }
            //玩家數值    
            if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.QUICKMATCH
                || UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.CAMPAIGN
                || UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.CASUAL)
            {
                Dictionary<int, float> DmgProps = new Dictionary<int, float>();
                float AttPct = 0;
                float DefPct = 0;
                float Critchance = 0;
                float CritPct = 0;
                float DmgReducePct = 0;
                float HealingPct = 0;
                float SpeedPct = 0;
                float SpeedReducePct = 0;
                float CritReducePct = 0;
                float ExtraDmg = 0;
                float ExtraHealing = 0;

                // Rune attribute values are summed by attribute id across all runes; null runes
                // are skipped. For example, two runes that each give id 5 a value of 0.1 leave 0.2
                // in DmgProps[5].
                if (m_troopItem != null && m_troopItem.runes.Length > 0)
                {
                    foreach (RuneItem item in m_troopItem.runes)
                    {
                        if (item == null || item.rune == null) continue;
                        List<Data.Runes.RuneAttribute> attributes = item.rune.GetAttributes();
                        foreach (Data.Runes.RuneAttribute a in attributes)
                        {
                            int key = a.AttrID;
                            if (DmgProps.ContainsKey(key))
                            {
                                DmgProps[key] += a.Value;
                            }
                            else
                            {
                                DmgProps.Add(key, a.Value);
                            }
                        }
                    }
                }

                // Each attribute id is read into the local variable beside it. An id that no rune
                // provides leaves that variable at 0, because TryGetValue writes the default value
                // on a miss.
                DmgProps.TryGetValue(5, out AttPct);
                DmgProps.TryGetValue(2, out Critchance);
                DmgProps.TryGetValue(1, out CritPct);
                DmgProps.TryGetValue(6, out HealingPct);
                DmgProps.TryGetValue(13, out ExtraDmg);
                DmgProps.TryGetValue(10, out ExtraHealing);
                DmgProps.TryGetValue(9, out SpeedPct);
                DmgProps.TryGetValue(11, out SpeedReducePct);
                DmgProps.TryGetValue(12, out CritReducePct);
                DmgProps.TryGetValue(3, out DmgReducePct);
                DmgProps.TryGetValue(4, out DefPct);
                // The defence-side calculator gets the global defence formula and factor, the
                // tower's def and healing, and the rune totals.
                DmgCal.init(GameSettingsManager.Instance.Settings.defformula, GameSettingsManager.Instance.Settings.deffactor, info_TroopsElement.def, DefPct, DmgReducePct, info_TroopsElement.healing, ExtraHealing, SpeedPct);

                // Every skill info, including the basic attack at index 0, gets a Skill. That
                // Skill combines the skill's formulas and coefficients, the tower's attack and
                // crit stats, the rune totals and the skill's cooldown.
                foreach (SkillInfo info in infos)
                {
                    Info_TroopsElement t = info_TroopsElement;
                    Info_Skill s = GarrisonSingleton<SkillManager>.Instance.GetInfo_SkillByIdAndLevel(info.element.skill_id, info.element.skill_level);
                    Data.Skills.Skill skill = new Data.Skills.Skill();
                    skill.init(s.skill_id, s.dmg_formula, s.crit_formula, s.damage_coefficient, s.e_damage_coefficient,
                        t.atk, t.healing, t.critdmgpct, t.critchance, AttPct, Critchance, CritPct, HealingPct, ExtraDmg, ExtraHealing, SpeedPct,
                        SpeedReducePct, CritReducePct, info.element.cd_time);
                    NMSkillDic.Add(s.skill_id, skill);
                }

            }
        }

        public void GrayOutTowerDisplay()
        {
            // The first entry of teamMaterials is used as the grey appearance.
            towerMesh.material = this.teamMaterials[0];
        }
    }
}
