/*
 * Drives the in-combat HUD: troop cards for the local player's heroes, the skill button bar of the
 * selected hero, timed hint banners, building health masks with castle highlights, the match
 * timer, resource counters and the kill feed. InitTeamUI builds the cards and, for PVP and CASUAL
 * matches, the tower UI. After that, Update refreshes hint fading, card and button cooldowns, the
 * hold-to-show skill description and the foot soldier cooldown slots every frame. Card clicks set
 * selectedUnit, the hero whose skills the buttons show and cast, and UseTroopSkill, the respawn
 * methods and the cooldown refresh all read it. A CHOOSE_CARD skill waits in _skillIndex until the
 * next card click, and OnPrepareRespawn must set respawnTroop before ReqSpawnTroop places that
 * hero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat.UI;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Combat.Skill;
using FensaRo.Garrison.Data;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Combat.UI
{
    public class CombatViewUI : ScreenElement
    {
        // hint notification attributes
        private const float HINT_STAY_TIME = 1f;
        /// <summary>
        /// A hint stays fully visible for HINT_STAY_TIME plus the caller's buffer, then fades over
        /// these two seconds (see ShowCombatHint and UpdateNotifications).
        /// </summary>
        private const float HINT_FADE_OUT_TIME = 2f;

        // skill description
        private const float SKILL_DESC_DELAY_TIME = 3;

        // preload the foot soldier costs here by the order of the index
        private float[] FootSoldierCoolDowns = new float[3];

        [Header("Player Resources Elements")]
        public Image GroupResourceDiamonds;
        /// <summary>
        /// Hidden by UpdatePlayerResource whenever the local team holds no resource points.
        /// </summary>
        public Text ResourceSpeedText;

        [Header("Prefab References")]
        public GameObject CombatCardPrefab;

        [Header("Art Assets")]
        public CombatImageObject CombatImageAssets; // contains all sprites used for rendering UI

        [Header("UI Building Elements")]
        public Image[] BuildingIconMasks; // grey icon to blue to red cover
        // location values in (int [])buildingNetworkIDs and (Image [])BuildingIconMasks: local towers first, then the local castle (BLUE_CASTLE_INDEX), then enemy towers, then the enemy castle (RED_CASTLE_INDEX)
        private int[] buildingNetworkIDs;
        /// <summary>
        /// Index of the local castle in buildingNetworkIDs and BuildingIconMasks. LoadTowerUI fills
        /// those arrays with local towers first and then the local castle, so the castle lands here
        /// when the local team has two towers.
        /// </summary>
        private const int BLUE_CASTLE_INDEX = 2;
        /// <summary>
        /// Index of the enemy castle, which follows the enemy towers; with two towers per team it
        /// is the sixth slot.
        /// </summary>
        private const int RED_CASTLE_INDEX = 5;
        public RectTransform BlueCastleHighlight;
        public RectTransform RedCastleHighlight;
        /// <summary>
        /// Width of the castle highlights' parent rect, read in LoadTowerUI. It must be set before
        /// UpdateCastleHealthHighlights positions anything, or the highlights sit at
        /// -HIGHLIGHT_OFFSET.
        /// </summary>
        private float _hpBarWidth;
        /// <summary>
        /// Subtracted from every highlight x position so the marker sits slightly left of the
        /// computed health edge.
        /// </summary>
        private const float HIGHLIGHT_OFFSET = 8f;

        // skill buttons
        [Header("Skill")] 
        public GameObject skillButtonRoot;
        /// <summary>
        /// One image per skill slot. SetSkillButtons walks this list, so slots beyond the selected
        /// hero's skill count get the empty texture.
        /// </summary>
        public List<Image> SkillImages;
        /// <summary>
        /// Indexed in step with the selected unit's skills array: button i shows and casts skill i.
        /// Awake wires press, release and cancel handlers for each one.
        /// </summary>
        public SkillButton[] skillButtons;

        // skill description
        public GameObject SkillDescriptionPopup;
        public Text SkillDescriptionText;
        public Text SkillDescriptionTitle;

        /// <summary>
        /// One particle object per skill slot. CastUnitSkillAndShowUIFX enables the entry matching
        /// the skill index and reads its ParticleSystem duration, so each entry needs that
        /// component.
        /// </summary>
        public GameObject[] skillButtonReleaseFX;

        [Header("Hint UI Elements")]
        public Image HintImage;
        public Text HintText;
        public Color HintTextColor;


        [Header("Hide Elements")]
        // specific Quick Match UI Elemnts: ResourceSpeedText
        [SerializeField]
        private GameObject[] invalidElements_QuickMatch;

        [SerializeField]
        private GameObject[] invalidElements_Tutorial;

        // specific tutorial Stage UI elements: GroupResourceDiamonds
        [SerializeField]
        private GameObject[] validElements_Tutorial;

        // specific tutorial Stage UI elements: GroupResourceDiamonds, TimerText
        [SerializeField]
        private GameObject[] invalidElements_Tutorial_1;

        // specific tutorial Stage UI elements: ResourceSpeedText
        [SerializeField]
        private GameObject[] validElements_Tutorial_1;

        [SerializeField]
        private GameObject[] invalidElements_Tutorial_2;

        // specific tutorial Stage UI elements: GroupResourceDiamonds, ResourceSpeedText
        [SerializeField]
        private GameObject[] validElements_Tutorial_2;

        [Header("Troop Cards Elements")]
        public RectTransform CombatCardParent;

        [Header("Killfeed Elements")]
        public CombatKillNotice SingleKillNoticePrefab;
        public Transform KillNoticeParent;

        [Header("Misc")]
        public Text TimerText;
        public Animator TimerAnimator;
        public Image[] ResourceImages;

        /// <summary>
        /// Filled together with _SelectedCombatCards in LoadPlayerCombatCards, so both lists share
        /// the same order.
        /// </summary>
        private List<TroopItem> _SelectedCombatTroops = new List<TroopItem>();
        /// <summary>
        /// The card objects created for the local hero roster. Most selection, cooldown and death
        /// handling walks this list.
        /// </summary>
        private List<SingleCombatCard> _SelectedCombatCards = new List<SingleCombatCard>();

        private Sprite _myResourcePointSprite;
        private Sprite _enemyResourcePointSprite;

        [HideInInspector]
        public MiniMapUI Minimap;

        [SerializeField]
        private GameObject MatchEndAnim;

        /// <summary>
        /// Counts local foot soldiers: OnTroopSpawned raises it and OnTroopDead lowers it.
        /// </summary>
        [SerializeField]
        private int curFootSoldierNumber;

        /// <summary>
        /// True from ShowCombatHint until the fade timer runs below zero in UpdateNotifications.
        /// </summary>
        private bool _ShowingHintNotification;
        /// <summary>
        /// Counts down from stay time + buffer + fade time; the hint starts fading once it drops
        /// under HINT_FADE_OUT_TIME.
        /// </summary>
        private float _HintFadeTimer;

        /// <summary>
        /// Set while a skill button is pressed; UpdateSkillPopup only accumulates hold time while
        /// it is true.
        /// </summary>
        private bool _SkillButtonHeldDown = false;
        /// <summary>
        /// Seconds the current skill button has been held. The release handler resets it to zero.
        /// </summary>
        private float _SkillButtonDescTimer = 0f;
        /// <summary>
        /// Skill slot of the last pressed button, used to pick which skill's description the popup
        /// shows.
        /// </summary>
        private int _CurrentSkillButtonIndex;

        [HideInInspector]
        public TroopUnit selectedUnit;

        private int _ResourceGenerationRate;

        /// <summary>
        /// Card panel size captured in Start; CheckTroopPanelSize scales only its height from this
        /// base.
        /// </summary>
        private Vector2 _InitSize;
        /// <summary>
        /// Height factor for the card panel while any card is toggled, e.g. a base height of 100
        /// becomes 120.
        /// </summary>
        private const float TROOPPANEL_TOGGLE_SCALE = 1.2f;

        public CombatViewUI() { }

        /// <summary>
        /// Only CASUAL and QUICKMATCH change element visibility here; PVP, MOBA and CAMPAIGN keep
        /// the scene defaults.
        /// </summary>
        public void InitializeCombatUI(CombatType combatType)
        {
            switch (combatType)
            {
                case CombatType.CASUAL:
                    OnTutorialUIInit();
                    break;
                case CombatType.PVP:
                    break;
                case CombatType.MOBA:
                    break;
                case CombatType.QUICKMATCH:
                    OnQuickMatchUIInit();
                    break;
                case CombatType.CAMPAIGN:
                    break;
            }
        }

        /// <summary>
        /// Waits one frame at a time until LoadPlayerCombatCards has produced cards, then tries to
        /// respawn every hero in card order. Each attempt goes through the same resource check as a
        /// manual respawn, so a card is only marked alive when that check passes.
        /// </summary>
        public IEnumerator QM_Boss_ModeSpawnAllTroops()
        {
            while (_SelectedCombatCards.Count == 0)
            {
                yield return new WaitForEndOfFrame();
            }

            foreach (SingleCombatCard card in _SelectedCombatCards)
            {
                // As SingleCombatCard.OnClicked does, a card whose hero came out shows alive.
                if (OnRespawnUnitClicked(card))
                    card.UpdateCurrentStage(SingleCombatCardState.Alive);
            }
        }

        /// <summary>
        /// Null entries in the serialized list are skipped, so gaps in the inspector array are
        /// tolerated.
        /// </summary>
        private void OnQuickMatchUIInit()
        {
            // special handling for quick match: need to disable a few elements
            if (invalidElements_QuickMatch != null)
                foreach (var element in invalidElements_QuickMatch)
                {
                    if (element != null)
                    {
                        element.SetActive(false);
                    }
                }
        }

        /// <summary>
        /// Chooses which serialized element groups to hide and show for tutorial stages 0, 1 and 2.
        /// Each stage hides its invalid group before showing its valid group, so an element listed
        /// in both ends up visible. Any other stage leaves the UI unchanged.
        /// </summary>
        private void OnTutorialUIInit()
        {
            if (GameFlow.Instance.CurrentTutorialStage == 0)
            {
                if (invalidElements_Tutorial != null)
                    foreach (var element in invalidElements_Tutorial)
                    {
                        element.SetActive(false);
                    }

                if (validElements_Tutorial != null)
                    foreach (var element in validElements_Tutorial)
                    {
                        element.SetActive(true);
                    }
            }
            else if (GameFlow.Instance.CurrentTutorialStage == 1)
            {
                if (invalidElements_Tutorial_1 != null)
                    foreach (var element in invalidElements_Tutorial_1)
                    {
                        element.SetActive(false);
                    }

                if (validElements_Tutorial_1 != null)
                    foreach (var element in validElements_Tutorial_1)
                    {
                        element.SetActive(true);
                    }
            }
            else if (GameFlow.Instance.CurrentTutorialStage == 2)
            {
                if (invalidElements_Tutorial_2 != null)
                    foreach (var element in invalidElements_Tutorial_2)
                    {
                        element.SetActive(false);
                    }

                if (validElements_Tutorial_2 != null)
                    foreach (var element in validElements_Tutorial_2)
                    {
                        element.SetActive(true);
                    }
            }
        }

        /// <summary>
        /// True when at least one card is toggled on. The setter is empty, so assigning to it has
        /// no effect.
        /// </summary>
        public bool IsPlayerSelectedAnyCard
        {
            get
            {
                int count = 0;
                foreach (var card in _SelectedCombatCards)
                {
                    if (card.IsToggle)
                    {
                        count++;
                    }
                }

                return count > 0 ? true : false;
            }
            private set { }
        }

        /// <summary>
        /// Handles a skill button tap for selectedUnit, which must be set. A frozen unit ignores
        /// it. A skill still cooling down returns early. ONE_TIME skills, or any skill while
        /// auto-cast is on, pick a target immediately. CHOOSE_TARGET toggles ground or unit
        /// targeting in the unit's PlayerInputManager. CHOOSE_CARD waits for a card click. Outside
        /// QUICKMATCH the camera then focuses on the caster.
        /// </summary>
        public void UseTroopSkill(int skillIndex)
        {
            if (selectedUnit.IsFrozen) { return; }

            // A positive CDTime means the skill is still cooling down. The hint and announcer only
            // play when the skill's _CoolDownTimer is at least SKILL_DESC_DELAY_TIME (3);
            // otherwise the tap is silently ignored.
            if (selectedUnit.skills[skillIndex].CDTime > 0)
            {
                if (selectedUnit.skills[skillIndex]._CoolDownTimer >= SKILL_DESC_DELAY_TIME)
                {
                    ShowCombatHint(LOC.TXT("__SKILLONCOOLDOWN"));
                    UnitySingleton<SoundManager>.Instance.PlayAnnouncerSound(AnnouncerVO.SKILL_COOLDOWN);
                }
                return;
            }

            // Cancels any pending CHOOSE_TARGET mode first so an immediate cast doesn't leave a
            // targeting state behind.
            if (selectedUnit.skills[skillIndex].operation == CastOperation.ONE_TIME || GameSettings.Instance.AutoCastON)
            {

                // cancel the skill operation since this skill only possesses OneTime cast type
                selectedUnit.GetComponent<PlayerInputManager>().CancelSkill();

                UnitBase target = null;
                Skill.Skill skill = selectedUnit.skills[skillIndex];

                switch (skill.SelectTargetType)
                {
                    case SkillTargetType.SELF_ONLY:
                        CastUnitSkillAndShowUIFX(selectedUnit, skillIndex, 
                            selectedUnit, selectedUnit.transform.position);
                        break;

                    // Target resolution order: the AI's current target, then a target found by
                    // FindSkillTarget, then the caster itself for non-damage skills. The current
                    // target is only used when it is a TroopUnit, the caster is not a foot soldier
                    // and CanCast accepts it.
                    default:
                        // skills that target ally or enemy, or the entire map
                        // 1. try current-target
                        if (selectedUnit.TroopAI.TargetUnitBase != null && selectedUnit.TroopAI.TargetUnitBase is TroopUnit)
                        {
                            if (selectedUnit.ItemID != (int)ItemIDRef.FOOTSOLDIER 
                                && skill.CanCast(selectedUnit, selectedUnit.TroopAI.TargetUnitBase, selectedUnit.TroopAI.TargetUnitBase.transform.position))
                            {
                                // Damage skills accept the current target as is. Heal skills
                                // accept it only when it is injured; otherwise the search falls
                                // through to FindSkillTarget.
                                if (skill.Type == SkillType.DAMAGE)
                                {
                                    target = selectedUnit.TroopAI.TargetUnitBase;
                                } else if (skill.Type == SkillType.HEAL
                                           && selectedUnit.TroopAI.TargetUnitBase.UnitStats.IsInjured)
                                {
                                    //! The Heal skill can only apply on Injured hero cards.
                                    target = selectedUnit.TroopAI.TargetUnitBase;
                                }
                            }
                        }

                        // 2. try autonomous target
                        if (target == null)
                        {
                            target = selectedUnit.TroopAI.FindSkillTarget(skill, false);
                        }

                        // if no targets available within range, select self if it is not a damaging skill
                        if (target == null)
                        {
                            // A damage skill with no target stays unresolved here, so it can still
                            // fall into the ground-cast branch below.
                            if (skill.Type != SkillType.DAMAGE)
                            {
                                target = selectedUnit;
                            }
                        }

                        // 3. target & execute
                        if (target != null)
                        {
                            CastUnitSkillAndShowUIFX(selectedUnit, skillIndex, target, target.transform.position);
                        } else
                        {
                            // if targeting ground, cast at the default cast position
                            if (skill.Info.selectTarget == SkillTargetType.GROUND 
                                && skill.Info.element.skill_id != SkillIDRef.SKILLIDS[ItemIDRef.FOOTSOLDIER].Primary)
                            {
                                CastUnitSkillAndShowUIFX(
                                    selectedUnit, skillIndex, selectedUnit.TroopAI.TargetUnitBase,
                                    skill.GetDefaultCastPosition(selectedUnit));
                            }
                            else
                            {
                                // no valid targets found
                                if (selectedUnit.skills[skillIndex].CDTime <= 0.0f)
                                {
                                    ShowCombatHint(LOC.TXT("__NOVALIDTARGET"));
                                }
                            }
                        }
                        break;
                } // switch skill.SelectTargetType
            }
            else if (selectedUnit.skills[skillIndex].operation == CastOperation.CHOOSE_TARGET)
            {
                // Tapping the skill that is already being targeted cancels it; tapping another one
                // switches targeting to it. The button highlights then follow ActiveSkillId, so
                // after a cancel no button stays highlighted, assuming CancelSkill clears that id.
                if (selectedUnit.skills[skillIndex].CDTime <= 0.0f)
                {
                    PlayerInputManager input = selectedUnit.GetComponent<PlayerInputManager>();
                    if (input.ActiveSkillId == skillIndex)
                    {
                        input.CancelSkill();
                    }
                    else
                    {
                        input.SelectSkillTarget(skillIndex);
                    }

                    for (int i = 0; i < skillButtons.Length; i++)
                    {
                        skillButtons[i].ToggleHighlight(i == input.ActiveSkillId);
                    }
                }
            }
            else if (selectedUnit.skills[skillIndex].operation == CastOperation.CHOOSE_CARD)
            {
                // Stores the skill index and highlights its button. The next OnTroopCardClicked
                // casts the skill on that card's troop instead of changing the selection.
                selectedUnit.GetComponent<PlayerInputManager>().CancelSkill();

                _skillIndex = skillIndex;

                for (int i = 0; i < skillButtons.Length; i++)
                {
                    skillButtons[i].ToggleHighlight(i == skillIndex);
                }
            }

            if (GameFlow.Instance._CombatSettings.Type != CombatType.QUICKMATCH)
            {
                CameraController.Instance.Focus(true, selectedUnit.transform.position, true, false);
            }
        }

        /// <summary>
        /// Plays the release effect on the button, casts the skill through the unit, and schedules
        /// the effect to switch off after one particle duration. The duration is read before the
        /// cast, so the effect always gets its full length.
        /// </summary>
        public void CastUnitSkillAndShowUIFX(UnitBase unit, int skillIndex, UnitBase target, Vector3 center)
        {
            skillButtonReleaseFX[skillIndex].SetActive(true);

            var fxDuration = skillButtonReleaseFX[skillIndex]
                .GetComponent<ParticleSystem>().main.duration;

            unit.CastSkill(skillIndex, target, center);

            StartCoroutine(ResetSkillButtonFX(skillButtonReleaseFX[skillIndex], fxDuration));
        }

        /// <summary>
        /// Waits one effect duration and then disables the effect object so the next cast can
        /// enable it again.
        /// </summary>
        private IEnumerator ResetSkillButtonFX(GameObject skillButtonFX, float fxDuration) {
            yield return new WaitForSeconds(fxDuration);
            skillButtonFX.SetActive(false);
        }

        /// <summary>
        /// Runs on button press. It shows the range only for ready skills that cast immediately
        /// (ONE_TIME or auto-cast). CHOOSE_TARGET skills show their range through the input
        /// manager's targeting mode instead.
        /// </summary>
        private void ShowSkillRange(int index)
        {
            if (selectedUnit.skills[index].CDTime > 0) { return; }

            if (selectedUnit.skills[index].operation == CastOperation.ONE_TIME || GameSettings.Instance.AutoCastON)
            {
                PlayerInputManager input = selectedUnit.GetComponent<PlayerInputManager>();
                input.ShowSkillRange(selectedUnit.skills[index].Radius);
            }
        }

        /// <summary>
        /// Runs on button cancel. It applies the same ONE_TIME or auto-cast condition as
        /// ShowSkillRange so only ranges that method could have shown are hidden, and it skips the
        /// cooldown check.
        /// </summary>
        private void HideSkillRange(int index)
        {
            if (selectedUnit.skills[index].operation == CastOperation.ONE_TIME || GameSettings.Instance.AutoCastON)
            {
                PlayerInputManager input = selectedUnit.GetComponent<PlayerInputManager>();
                input.HideRangeIndicator();
            }
        }

        /// <summary>
        /// Turns off every skill button highlight.
        /// </summary>
        public void HideSkillHighlight()
        {
            foreach (SkillButton button in skillButtons)
            {
                button.ToggleHighlight(false);
            }
        }

        #region Troop UI Card
        /// <summary>
        /// Selects the hero on the clicked card, or uses the click to finish a pending CHOOSE_CARD
        /// skill. A pending skill is cast when both the caster and the card's troop are alive, and
        /// the method returns without changing selection. A dead party just clears the pending
        /// skill before normal selection runs. The spawn area is always switched off first.
        /// </summary>
        public void OnTroopCardClicked(SingleCombatCard clickedCard, bool isRespawn = false)
        {
            if (clickedCard == null) return;

            skillButtonRoot.SetActive(true);

            CombatManager.Instance.combatMap.EnableSpawnArear = false;

            if (_skillIndex >= 0)
            {
                TroopUnit u = GetRelatedTroop(clickedCard);
                if (selectedUnit != null && !selectedUnit.UnitStats.IsDead && u != null && !u.UnitStats.IsDead)
                {
                    selectedUnit.CastSkill(_skillIndex, u, Vector3.zero);
                    _skillIndex = -1;

                    return;
                } else
                {
                    _skillIndex = -1;
                }
            }

            // Counts heroes the team already marks as selected. This decides whether clicking an
            // already toggled card narrows selectedUnit to that hero; with one or zero selected,
            // such a click changes nothing.
            int selectedCount = 0;
            foreach (var hero in CombatManager.Instance.LocalTeam.Heroes)
            {
                if (hero.IsSelected)
                {
                    selectedCount++;
                }
            }

            foreach (var card in _SelectedCombatCards)
            {
                // if currently toggled card is clicked
                if (card.Equals(clickedCard))
                {
                    TroopUnit unit = CombatManager.Instance.LocalTeam.GetHeroByType(card.TroopItem.TroopType);
                    if (card.IsToggle)
                    {
                        if (selectedCount > 1)
                        {
                            selectedUnit = unit;

                            UpdateSkillCD();
                        }
                    }
                    else
                    {
                        card.Toggle(true);

                        // switch to card player clicked
                        selectedUnit = unit;
                        unit.GetComponent<PlayerInputManager>().OnPlayerSelected(isRespawn);
                        unit.GetComponentInChildren<UnitUIManager>(true).OnPlayerSelected();
                        UpdateSkillCD();
                    }

                    // Skill icons are reloaded for the clicked card's troop whether or not the
                    // selection changed.
                    SetSkillButtons(card.TroopItem);
                } else
                {
                    card.Toggle(false);

                    TroopUnit unit = GetRelatedTroop(card);
                    if (unit != null)
                    {
                        unit.GetComponent<PlayerInputManager>().OnPlayerUnSelected();
                        unit.GetComponentInChildren<UnitUIManager>(true).OnPlayerUnSelected();
                    }
                }
            }

            UpdateSkillButtons();

            // If no card ended up toggled, selectedUnit is cleared. Otherwise a skill that was
            // waiting for a target is re-highlighted and its targeting restarted on the newly
            // selected unit.
            if (!IsPlayerSelectedAnyCard)
            {
                selectedUnit = null;
            } else
            {
                PlayerInputManager input =
                    selectedUnit.GetComponent<PlayerInputManager>();

                if (input.ActiveSkillId >= 0)
                {
                    for (int i = 0; i < skillButtons.Length; i++)
                    {
                        skillButtons[i].ToggleHighlight(i == input.ActiveSkillId);
                    }

                    input.SelectSkillTarget(input.ActiveSkillId);
                }
            }
        }

        /// <summary>
        /// Invoked when the unit is respawned or returned to the map to 
        /// display the range and enable UI interactions.
        /// </summary>
        /// <param name="clickedCard"></param>
        public void OnPrepareRespawn(SingleCombatCard clickedCard)
        {
            // Remembered for ReqSpawnTroop, which places this hero once a spawn position is
            // chosen. Clicking the same toggled card again switches the spawn area off without
            // clearing this field.
            respawnTroop = CombatManager.Instance.LocalTeam.GetHeroByType(clickedCard.TroopItem.TroopType);

            foreach (var card in _SelectedCombatCards)
            {
                // if currently toggled card is clicked
                if (card.Equals(clickedCard))
                {
                    TroopUnit unit =
                        CombatManager.Instance.LocalTeam.GetHeroByType(card.TroopItem.TroopType);
                    if (card.IsToggle)
                    {
                        card.Toggle(false);
                        CombatManager.Instance.combatMap.EnableSpawnArear = false;
                    }
                    else
                    {
                        card.Toggle(true);

                        CombatManager.Instance.combatMap.EnableSpawnArear = true;
                    }

                    SetSkillButtons(card.TroopItem);
                } else
                {
                    card.Toggle(false);
                }
            }
        }

        /// <summary>
        /// Strictly handles logic of activating the card and spawning the associated troop.
        /// </summary>
        /// <param name="position"></param>
        public void ReqSpawnTroop(Vector3 position)
        {
            // Depends on OnPrepareRespawn having set respawnTroop. The unit is moved and its
            // NavMesh agent enabled before RespawnTroop runs, so the respawn starts from the
            // chosen position. The matching card is then selected through the normal click path
            // with isRespawn set.
            var u = CombatManager.Instance.LocalTeam.GetHeroByType(respawnTroop.m_troopItem.TroopType);
            u.transform.position = position;
            u.NavMeshAgentEnabled = true;
            CombatManager.Instance.LocalTeam.RespawnTroop(respawnTroop.m_troopItem);
            CombatManager.Instance.combatMap.EnableSpawnArear = false;

            // force a selection
            foreach (var card in _SelectedCombatCards)
            {
                if (card.TroopItem.TroopType == u.TroopType)
                {
                    OnTroopCardClicked(card, true);
                    break;
                }
            }
        }
        #endregion // Troop UI Card

        /// <summary>
        /// Looks up the local team's hero by the card's troop type; the result may be null, which
        /// callers check.
        /// </summary>
        private TroopUnit GetRelatedTroop(SingleCombatCard card)
        {
            return CombatManager.Instance.LocalTeam.GetHeroByType(card.TroopItem.TroopType);
        }

        /// <summary>
        /// In CASUAL matches the tutorial overlay is hidden before the pause menu stage is pushed.
        /// </summary>
        public void PauseGame()
        {
            if (GameFlow.Instance._CombatSettings.Type == CombatType.CASUAL)
            {
                CombatManager.Instance.TutorialManager.ToggleTutorialUI(false);
            }

            CombatManager.Instance.PushNext(CombatStage.PAUSE_MENU, false);
        }

        /// <summary>
        /// Reads damage, current castle HP and team id from the event. Only a team id outside blue,
        /// neutral and red has an effect, an error log.
        /// </summary>
        private void OnCastleDamaged(EventInfo obj)
        {
            var damage = obj.Get<float>((int)CastleDamageEventInfo.DAMAGE);
            var currentHP = obj.Get<float>((int)CastleDamageEventInfo.CUR_CASTLE_HP);
            var teamID = obj.Get<int>((int)CastleDamageEventInfo.TEAM_ID);
            switch (teamID)
            {
                case (int)TeamRef.BLUE_TEAM:
                    break;
                case (int)TeamRef.NEUTRAL_TEAM:
                case (int)TeamRef.RED_TEAM:
                    break;
                default:
                    Debug.LogError("Client teamID is not acceptable!");
                    break;
            }
        }

        /// <summary>
        /// A kill where killer and victim share a network id is shown as a suicide notice. The
        /// notice is parented with worldPositionStays false, so it keeps its prefab layout inside
        /// KillNoticeParent.
        /// </summary>
        internal void CreateNewKillNotice(UnitBaseInfo deathTroop, UnitBaseInfo killerTroop)
        {
            bool localTeamDied = deathTroop.TeamID == CombatManager.Instance.LocalTeamId;
            CombatKillNotice killNotice = Instantiate(SingleKillNoticePrefab);
            if (deathTroop.NetworkID != killerTroop.NetworkID)
            {
                killNotice.InitKillNotice(localTeamDied, killerTroop.ItemID, deathTroop.ItemID);
            }
            else
            {
                killNotice.InitSuicideNotice(localTeamDied, deathTroop.ItemID);
            }
            killNotice.gameObject.transform.SetParent(KillNoticeParent, false);
        }

        /// <summary>
        /// Maps a building network id to its slot in BuildingIconMasks by searching
        /// buildingNetworkIDs, which LoadTowerUI must have built. If no id matches, the index stays
        /// 0 and the first mask is updated. Castle slots also move their health highlight.
        /// </summary>
        internal void UpdateBuildingUIHealthPercentage(bool isLocalTower, int buildingNetworkId, float healthPercentage) {
            // find corresponding UI element based on networkid passed in
            int iconMaskArrayIndex = 0;
            for( int i = 0; i < this.buildingNetworkIDs.Length; i++ ) {
                if( this.buildingNetworkIDs[i] == buildingNetworkId ) {
                    iconMaskArrayIndex = i;
                    break;
                }
            }
            this.BuildingIconMasks[iconMaskArrayIndex].fillAmount = healthPercentage;
            UpdateCastleHealthHighlights(iconMaskArrayIndex);
        }

        /// <summary>
        /// For local deaths it lowers the foot soldier count and shows a hint for a destroyed
        /// allied tower. A buffer of HINT_STAY_TIME keeps that hint fully visible for 2 seconds
        /// before its 2 second fade. It then finds the local card of the dead troop type, marking
        /// it dead and hiding the skill bar if nothing stays selected. Enemy deaths find no card
        /// and return.
        /// </summary>
        public void OnTroopDead(int teamId, ItemIDRef deadTroopType)
        {
            bool isLocalTeamDead = teamId == CombatManager.Instance.LocalTeamId;
            if (isLocalTeamDead && deadTroopType == ItemIDRef.FOOTSOLDIER)
            {
                curFootSoldierNumber--;
            }

            if (isLocalTeamDead && deadTroopType == ItemIDRef.DEFENSETOWER)
            {
                ShowCombatHint(LOC.TXT("__ALLIEDTOWERDESTROYED"), HINT_STAY_TIME);
            } else if (!isLocalTeamDead && deadTroopType == ItemIDRef.DEFENSETOWER)
            {
                RoomPlayerInfo player = GameRoom.Instance.CurrentRoomPlayers.Find(
                    x => x.MasterID != UnitySingleton<NetworkManager>.Instance.Client.MasterID);
                TeamManager enemyTeam =
                    CombatManager.Instance.GetTeamManagerById(player.TeamID);
            }


            #region Temporary, obsolete
            SingleCombatCard card = null;
            foreach (var c in _SelectedCombatCards)
            {
                if (c.TroopItem.TroopType == deadTroopType && isLocalTeamDead)
                {
                    card = c;
                }
            }
            if (card == null) return;
            card.OnDeath();

            if (!IsPlayerSelectedAnyCard)
            {
                UpdateSkillButtons();
            }
            #endregion // Temporary, obsolete
        }

        /// <summary>
        /// Event slot 0 holds the spawned unit and slot 1 the slot index in FootSoldierCoolDowns.
        /// The count is raised before the index check, so an out-of-range index still counts the
        /// soldier but leaves every cooldown slot unchanged.
        /// </summary>
        private void OnTroopSpawned(EventInfo obj)
        {
            var spawnedUnit = obj.Get<UnitBase>(0);

            // updates the UI elements when a skeleton unit has been spawned
            // this is strictly a functional UI element
            if (spawnedUnit.ItemID == (int)ItemIDRef.FOOTSOLDIER &&
                spawnedUnit.TeamID == CombatManager.Instance.LocalTeam.TeamId)
            {
                curFootSoldierNumber++;
                var teamFootSoldierCountIndex = obj.Get<int>(1);
                if (teamFootSoldierCountIndex >= FootSoldierCoolDowns.Length)
                {
                    Debug.LogError("Returned location is wrong!");
                    return;
                }
                var skeletonCoolDown = GarrisonSingleton<GameSettingsManager>.Instance.Settings.fscd;
                // Starts the slot at the configured foot soldier cooldown; UpdateFootSoldierCD
                // counts it down each frame.
                FootSoldierCoolDowns[teamFootSoldierCountIndex] = skeletonCoolDown;
            }
        } // OnTroopSpawned

        /// <summary>
        /// Binds each skill button's press, release and cancel events. The handlers stay bound for
        /// the life of this component.
        /// </summary>
        private void Awake()
        {
            NullCheck();
            Minimap = GetComponentInChildren<MiniMapUI>(true);

            for (int buttonId = 0; buttonId < skillButtons.Length; buttonId++)
            {
                SkillButton button = skillButtons[buttonId];
                // Copies the loop counter so each lambda keeps its own button index; capturing
                // buttonId directly would leave every handler with the final loop value.
                int index = buttonId;

                button.buttonPress.onpressed += () => {
                    this.ShowSkillRange(index);
                    _SkillButtonHeldDown = true;
                    _CurrentSkillButtonIndex = index;
                };
                // Releasing resets the hold timer and hides the description, so the popup needs a
                // fresh full hold to appear again.
                button.buttonPress.onreleased += () => {
                    _SkillButtonDescTimer = 0f;
                    _SkillButtonHeldDown = false;
                    SkillDescriptionPopup.SetActive(false);
                };
                button.buttonPress.oncancel += () => {
                    this.HideSkillRange(index);
                };
            }

            SkillDescriptionPopup.SetActive(false);
        }
        
        private void NullCheck()
        {
        }

        /// <summary>
        /// Removes the handlers before re-adding them so repeated enable cycles never register
        /// OnCastleDamaged or OnTroopSpawned twice.
        /// </summary>
        private void OnEnable()
        {
            UnregisterUIEventHandlers();
            StartCoroutine(RegisterCombatViewEvents());
        }

        /// <summary>
        /// Hides the end-of-match animation so it is not already showing when the view is enabled
        /// again.
        /// </summary>
        private void OnDisable()
        {
            MatchEndAnim.SetActive(false);
        }

        /// <summary>
        /// Defers registration to the end of the frame.
        /// </summary>
        public IEnumerator RegisterCombatViewEvents()
        {
            /// put RegisterUIEventHandlers() in coroutine,
            /// so the handlers are registered a frame after
            /// UnregisterUIEventHandlers() is called in OnEnable()
            yield return new WaitForEndOfFrame();
            RegisterUIEventHandlers();
        }

        /// <summary>
        /// Must be paired with UnregisterUIEventHandlers; OnEnable calls that first.
        /// </summary>
        public void RegisterUIEventHandlers()
        {
            Notification.AddListener("CASTLE_DAMAGED", OnCastleDamaged);
            Notification.AddListener("CLIENT_TROOP_SPAWNED", OnTroopSpawned);
        }

        public void UnregisterUIEventHandlers()
        {
            Notification.RemoveListener("CASTLE_DAMAGED", OnCastleDamaged);
            Notification.RemoveListener("CLIENT_TROOP_SPAWNED", OnTroopSpawned);
        }

        /// <summary>
        /// _InitSize has to be captured before any card toggle resizes the panel. Only CASUAL
        /// matches keep the scene's initial timer text.
        /// </summary>
        private void Start()
        {
            _InitSize = CombatCardParent.sizeDelta;
            if (GameFlow.Instance._CombatSettings.Type != CombatType.CASUAL)
            {
                TimerText.text = string.Empty;
            }
        }

        /// <summary>
        /// Builds buildingNetworkIDs in a fixed order: local towers, local castle, enemy towers,
        /// enemy castle. Each mask's fill starts at current HP divided by max HP, or 0 when no unit
        /// has that id. The enemy team is the first room player whose MasterID differs from the
        /// local client's.
        /// </summary>
        private void LoadTowerUI()
        {
            // initially prepare tower objects for update, network id values, and set all tower objects to red color
            List<UnitBase> buildingsWithNetworkIds = new List<UnitBase>();
            buildingNetworkIDs = new int[BuildingIconMasks.Length];

            // blue towers + castle
            foreach (UnitBase tower in CombatManager.Instance.LocalTeam.towers) {
                buildingsWithNetworkIds.Add(tower);
            }
            buildingsWithNetworkIds.Add(CombatManager.Instance.LocalTeam.Castle);

            // red towers + castle
            RoomPlayerInfo enemyInfo = GameRoom.Instance.CurrentRoomPlayers.Find(
                    x => x.MasterID != UnitySingleton<NetworkManager>.Instance.Client.MasterID);
            TeamManager enemyTeam =
                CombatManager.Instance.GetTeamManagerById(enemyInfo.TeamID);
            foreach (UnitBase tower in enemyTeam.towers) {
                buildingsWithNetworkIds.Add(tower);
            }
            buildingsWithNetworkIds.Add(enemyTeam.Castle);

            for (int j = 0; j < buildingsWithNetworkIds.Count; j++) {
                buildingNetworkIDs[j] = buildingsWithNetworkIds[j].NetworkID;
                // each tower has their initial network id in the UI, and we are changing according to the network id of corresponding objects
                // set hp bar percentage of this tower and color it appropriately
                var curretTower = CombatUnitManager.Instance.GetTroopById(buildingNetworkIDs[j]);
                var towerFillAmount = 0f;
                if (curretTower != null) {
                    towerFillAmount = curretTower.UnitStats.CurHp / curretTower.UnitStats.MaxHp;
                }
                BuildingIconMasks[j].fillAmount = towerFillAmount;
            }

            // calc castle highlight placement setup
            this._hpBarWidth = BlueCastleHighlight.transform.parent.gameObject.GetComponent<RectTransform>().rect.width;
            UpdateCastleHealthHighlights(BLUE_CASTLE_INDEX);
            UpdateCastleHealthHighlights(RED_CASTLE_INDEX);
        }

        /// <summary>
        /// Slides a castle's highlight along the HP bar as health drops. For example, with a 200
        /// wide bar and a fill of 0.75, x = 200 × 0.25 − 8 = 42. Indices other than the two castle
        /// slots are ignored, and both highlights reuse the blue highlight's y position.
        /// </summary>
        private void UpdateCastleHealthHighlights(int buildingIndex) {
            if (buildingIndex != BLUE_CASTLE_INDEX && buildingIndex != RED_CASTLE_INDEX) {
                return;
            }
            bool isLocalCastle = buildingIndex == BLUE_CASTLE_INDEX;
            Image castleImage = isLocalCastle ? BuildingIconMasks[BLUE_CASTLE_INDEX] : BuildingIconMasks[RED_CASTLE_INDEX];
            float castleFillAmount = castleImage.fillAmount;
            // 1 - fillAmount: move the highlight with hp lost
            float updatedHighlightXValue = this._hpBarWidth * (1 - castleFillAmount);
            // shift the highlight back by its offset
            updatedHighlightXValue -= HIGHLIGHT_OFFSET;
            RectTransform castleHighlightRect = isLocalCastle ? BlueCastleHighlight : RedCastleHighlight;
            castleHighlightRect.anchoredPosition =
                new Vector2(updatedHighlightXValue, BlueCastleHighlight.anchoredPosition.y); ;
        }

        /// <summary>
        /// Picks the resource point sprites. For both blue and red local teams, the local team's
        /// points use the blue sprite and the enemy's the red one, so the local side always looks
        /// blue. Any other team id logs an error and leaves the sprites unset.
        /// </summary>
        private void InitLeftRightTeamFields()
        {
            RoomPlayerInfo enemyInfo = GameRoom.Instance.CurrentRoomPlayers.Find(
                    x => x.MasterID != UnitySingleton<NetworkManager>.Instance.Client.MasterID);
            TeamManager enemyTeam =
                CombatManager.Instance.GetTeamManagerById(enemyInfo.TeamID);

            switch (GameRoom.Instance.LocalTeamId)
            {
                case (int)TeamRef.BLUE_TEAM:
                case (int)TeamRef.RED_TEAM:
                    _myResourcePointSprite = CombatImageAssets.BlueResourcePoint;
                    _enemyResourcePointSprite = CombatImageAssets.RedResourcePoint;
                    break;
                default:
                    Debug.LogError("Client teamID is not acceptable!");
                    break;
            }
        }

        /// <summary>
        /// Per-frame refresh order: hint fading, cooldown displays, description popup, foot soldier
        /// slots.
        /// </summary>
        private void Update()
        {
            UpdateNotifications();
            UpdateSkillCD();
            UpdateSkillPopup();
            UpdateFootSoldierCD();
        }

        /// <summary>
        /// Once the timer is below the fade time, each frame lerps the current colour toward clear
        /// by 1 − timer / 2. With the timer at 1 that step is 0.5, applied to the already faded
        /// colour. When the timer passes zero the hint objects are deactivated.
        /// </summary>
        private void UpdateNotifications()
        {
            if (_ShowingHintNotification)
            {
                _HintFadeTimer -= Time.deltaTime;
                if (_HintFadeTimer < HINT_FADE_OUT_TIME)
                {
                    if (_HintFadeTimer < 0)
                    {
                        _ShowingHintNotification = false;
                        HintImage.gameObject.SetActive(false);
                        HintText.gameObject.SetActive(false);
                    }
                    HintImage.color = Color.Lerp(HintImage.color, Color.clear, 1 - (_HintFadeTimer / HINT_FADE_OUT_TIME));
                    HintText.color = Color.Lerp(HintText.color, Color.clear, 1 - (_HintFadeTimer / HINT_FADE_OUT_TIME));
                }
            }
        }

        /// <summary>
        /// Refreshes the cooldown fill on every card's skill icons, then the selected unit's skill
        /// buttons. A card whose hero is missing has all its icons turned off, and null or
        /// non-executable skills show 0. The method also runs right after selection changes, so
        /// buttons update without waiting a frame.
        /// </summary>
        private void UpdateSkillCD() {
            #region Troop Card CD Timer

            foreach (var card in _SelectedCombatCards)
            {
                var unit = CombatManager.Instance.LocalTeam.GetHeroByType(card.TroopItem.TroopType);
                if (unit == null)
                {
                    card.DeactivateAllSkillIcons();
                    continue;
                }

                for (int i = 0; i < unit.skills.Length; i++)
                {
                    if (unit.skills[i] == null || !unit.skills[i].CanExecute)
                    {
                        card.ToggleSkillIcon(i, 0f);
                    } else
                    {
                        card.ToggleSkillIcon(i, unit.skills[i].CDPercentage);
                    }
                }
            }

            #endregion // Player Troop Card CD Timer

            #region CD Timer
            if (selectedUnit == null)
            {
                return;
            }

            // Buttons past the end of the skill array, or for null or non-executable skills, are
            // reset and hidden. The others are shown with the skill's cooldown time and
            // percentage.
            for (int i = 0; i < skillButtons.Length; i++)
            {
                if (i >= selectedUnit.skills.Length || selectedUnit.skills[i] == null || !selectedUnit.skills[i].CanExecute)
                {
                    skillButtons[i].UpdateCD(0f, 1f, false);
                    skillButtons[i].gameObject.SetActive(false);
                }
                else
                {
                    // A button is interactable unless the unit is silenced or frozen; skills whose
                    // CanBeBanned is false stay interactable even then.
                    bool toggle = (!selectedUnit.Silenced && !selectedUnit.IsFrozen)
                        || (!selectedUnit.skills[i].CanBeBanned);
                    skillButtons[i].UpdateCD(
                        selectedUnit.skills[i].CDTime, selectedUnit.skills[i].CDPercentage, toggle);
                    skillButtons[i].gameObject.SetActive(true);
                }
            }
            #endregion // CD Timer
        }

        /// <summary>
        /// While a button is held longer than SKILL_DESC_DELAY_TIME (3 seconds), the popup is
        /// filled every frame with the held skill's localized name and description from
        /// selectedUnit.
        /// </summary>
        private void UpdateSkillPopup() {
            // popup skill description after holding down the skill icon for SKILL_DESC_DELAY_TIME
            if (_SkillButtonHeldDown)
            {
                _SkillButtonDescTimer += Time.deltaTime;
                if (_SkillButtonDescTimer > SKILL_DESC_DELAY_TIME)
                {
                    SkillInfo skillInfo = selectedUnit.skills[_CurrentSkillButtonIndex].Info;

                    this.SkillDescriptionTitle.text = LOC.TXT(skillInfo.element.skill_name);
                    this.SkillDescriptionText.text =
                        FensaRo.Garrison.Common.UITextHelper.GetSkillDescription(skillInfo);
                    SkillDescriptionPopup.SetActive(true);
                }
            }
        }
        /// <summary>
        /// Counts each active slot down by frame time. Once a slot reaches zero or below it is
        /// pinned at -1, which marks it as idle.
        /// </summary>
        private void UpdateFootSoldierCD() {
            // process skeleton cool downs
            for (int i = 0; i < FootSoldierCoolDowns.Length; i++)
            {
                if (FootSoldierCoolDowns[i] <= 0)
                {
                    FootSoldierCoolDowns[i] = -1f;
                }
                else
                {
                    FootSoldierCoolDowns[i] -= Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Sprites must be chosen before cards load. The tower UI is built only for PVP and CASUAL
        /// matches, so building updates in other modes find no filled buildingNetworkIDs.
        /// </summary>
        public void InitTeamUI()
        {
            InitLeftRightTeamFields();
            LoadPlayerCombatCards();
            switch (GameFlow.Instance._CombatSettings.Type)
            {
                case CombatType.PVP:
                    LoadTowerUI();
                    break;
                case CombatType.CASUAL:
                    LoadTowerUI();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows minutes and seconds rounded up, e.g. 75.2 s becomes 76 and displays "01:16". The
        /// text turns red at 30 seconds or less and then keeps that colour, since above 30 the
        /// current colour is reassigned. The last-seconds animator trigger fires on every call
        /// between 0 and 10 seconds.
        /// </summary>
        public void UpdateTimerView(float remainingTime)
        {
            TimerText.color = remainingTime > 30.0f ? TimerText.color : Color.red;

            if (0f <= remainingTime && remainingTime <= 10.0f)
            {
                TimerAnimator.SetTrigger("StartLastFewSeconds");
            }

            // Overtime replaces the countdown text regardless of the remaining time passed in.
            if (CombatManager.Instance.IsOvertime())
            {
                TimerText.text = LOC.TXT("__OVERTIME");
            }
            else if (remainingTime >= 0.0f)
            {
                int remainingTimeInt =
                    Mathf.CeilToInt(remainingTime);
                TimerText.text = (remainingTimeInt / 60).ToString("D2") + ":" + (remainingTimeInt % 60).ToString("D2");
            }

            if (GameRoom.Instance == null)
            {
                return;
            }

            UpdateResourcesView();

            // In QUICKMATCH the offline engine ends the match as a loss when time runs out, unless
            // the local player has already won.
            if (GameFlow.Instance._CombatSettings.Type == CombatType.QUICKMATCH)
            {
                // QM_BOSS mode, the only condition to trigger is countdown
                if(remainingTime <= 0.0f
                    && UnitySingleton<NetworkManager>.Instance.offlineEngine != null)
                {
                    // if it's already won by player
                    if(UnitySingleton<NetworkManager>.Instance
                        .offlineEngine.IsLocalPlayerWon)
                    {
                        return;
                    }
                    UnitySingleton<NetworkManager>.Instance
                        .offlineEngine.QMGameOver(false);
                }
            }
        }

        /// <summary>
        /// Reads both teams' captured point counts and resource totals and pushes them to the
        /// resource bar. The same call is made for the blue and red local teams; any other local
        /// team id skips the update.
        /// </summary>
        public void UpdateResourcesView()
        {
            if (GameRoom.Instance == null || GameRoom.Instance.CurrentRoomPlayers == null)
            {
                return;
            }

            RoomPlayerInfo enemyInfo = GameRoom.Instance.CurrentRoomPlayers.Find(
                    x => x.MasterID != UnitySingleton<NetworkManager>.Instance.Client.MasterID);

            int myTeamID = CombatManager.Instance.LocalTeam.TeamId;
            int enemyTeamID = enemyInfo.TeamID;

            TeamManager myTeam = CombatManager.Instance.GetTeamManagerById(myTeamID);
            TeamManager enemyTeam = CombatManager.Instance.GetTeamManagerById(enemyTeamID);

            int myCapturedResource = myTeam.ResourcePointNum;
            int enemyCapturedResource = enemyTeam.ResourcePointNum;
            int myDiamondResource = myTeam.Resource;
            int enemyDiamondResource = enemyTeam.Resource;

            switch (GameRoom.Instance.LocalTeamId)
            {
                case (int)TeamRef.BLUE_TEAM:
                    UpdatePlayerResource(myCapturedResource, myDiamondResource, enemyCapturedResource, enemyDiamondResource);
                    break;
                case (int)TeamRef.RED_TEAM:
                    UpdatePlayerResource(myCapturedResource, myDiamondResource, enemyCapturedResource, enemyDiamondResource);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the overtime hint with a one second buffer, so it stays fully visible for 2
        /// seconds before fading.
        /// </summary>
        public void ActivateOvertimeView()
        {
            ShowCombatHint(LOC.TXT("__ENTERINGOVERTIME"), 1f);
            TimerAnimator.SetTrigger("StartOvertime");

            TimerText.text = LOC.TXT("__OVERTIME");
        }

        /// <summary>
        /// The skill bar is shown only while some card is toggled.
        /// </summary>
        private void UpdateSkillButtons()
        {
            bool show = IsPlayerSelectedAnyCard;

            UIUtils.UIElementDisplaySwitch(skillButtonRoot, show);
        }

        /// <summary>
        /// Sets up troop combat cards from combat settings
        /// </summary>
        private void LoadPlayerCombatCards()
        {
            // Both lists are cleared first so a repeated load does not duplicate cards. The skill
            // bar stays hidden until a card is selected. Only roster items of type Troops that the
            // local team has a TroopItem for get a card. A card prefab without SingleCombatCard
            // stops the whole load, so later troops get no card.
            _SelectedCombatTroops.Clear();
            _SelectedCombatCards.Clear();
            skillButtonRoot.SetActive(false);

            var troops = GameRoom.Instance.GetPlayerInfo(
                UnitySingleton<NetworkManager>.Instance.Client.MasterID).Troops;
            foreach (var troop in troops)
            {
                ItemType itemType =
                    GarrisonSingleton<ItemManager>.Instance.GetItemTypeById(troop.ItemID);
                if (itemType == ItemType.Troops)
                {
                    TroopItem item = CombatManager.Instance.LocalTeam.GetTroopByItemID(troop.ItemID);
                    if (item != null)
                    {
                        TroopUnit troopcard = CombatManager.Instance.LocalTeam.GetHeroByType(item.TroopType);
                        GameObject cardObj = GameObject.Instantiate(CombatCardPrefab);
                        SingleCombatCard combatCard = cardObj.GetComponent<SingleCombatCard>();
                        if (!combatCard)
                        {
                            Debug.LogError(name + " card is missing components!");
                            return;
                        }
                        combatCard.InitCard(this, troopcard);

                        _SelectedCombatTroops.Add(item);
                        _SelectedCombatCards.Add(combatCard);

                        cardObj.transform.SetParent(CombatCardParent, false);
                    }
                }
            }
        }

        /// <summary>
        /// Fills captured point icons from the left for the local team and from the right for the
        /// enemy. For example, 5 images with 2 local and 1 enemy show slots 0–1 local, slot 4 enemy
        /// and hide 2–3. When the counts overlap, local points win because they are checked first.
        /// The diamond bar fill is the local resource divided by the configured maximum resource.
        /// </summary>
        private void UpdatePlayerResource(int myCapturedResource, int myResourcePoint, int enemyCapturedResource, int enemyResourcePoint)
        {
            for (int i = 0; i < ResourceImages.Length; i++)
            {
                if (i < myCapturedResource)
                {
                    ResourceImages[i].gameObject.SetActive(true);
                    ResourceImages[i].sprite = _myResourcePointSprite;
                } else if (i >= ResourceImages.Length - enemyCapturedResource)
                {
                    ResourceImages[i].gameObject.SetActive(true);
                    ResourceImages[i].sprite = _enemyResourcePointSprite;
                } else
                {
                    ResourceImages[i].gameObject.SetActive(false);
                }
            }

            if (myCapturedResource == 0)
            {
                ResourceSpeedText.gameObject.SetActive(false);
            } else
            {
                ResourceSpeedText.gameObject.SetActive(true);
                ResourceSpeedText.text = string.Format(
                    LOC.TXT("__COLLECT_SPEED"), myCapturedResource);
            }

            var fillAmount = (float)myResourcePoint /
                GarrisonSingleton<GameSettingsManager>.Instance.Settings.maxres;
            this.GroupResourceDiamonds.fillAmount = fillAmount;
        }

        /// <summary>
        /// Syncs cards with heroes selected elsewhere: every alive selected hero gets its card
        /// toggled on. Only when exactly one is selected does it become selectedUnit with its skill
        /// buttons loaded. Cards of heroes no longer selected are not toggled off here.
        /// </summary>
        public void UpdateGroupTroopSelection()
        {
            int count = 0;
            TroopUnit selectedTroop = null;
            SingleCombatCard selectedCard = null;
            foreach (var card in _SelectedCombatCards)
            {
                var u = GetRelatedTroop(card);
                if (u != null && !u.UnitStats.IsDead && u.IsSelected)
                {
                    card.Toggle(true);
                    selectedCard = card;
                    selectedTroop = u;
                    count++;
                }
            }

            //! Singe select troop handling
            if (count == 1)
            {
                selectedUnit = selectedTroop;
                UpdateSkillCD();
                SetSkillButtons(selectedCard.TroopItem);

                UpdateSkillButtons();
            }
        }

        /// <summary>
        /// Untoggles every card and hides the skill bar.
        /// </summary>
        public void ClearTroopSelection()
        {
            foreach (var card in _SelectedCombatCards)
            {
                card.Toggle(false);
            }

            UpdateSkillButtons();
        }

        /// <summary>
        /// Loads one icon per skill image from the selected unit. The path is normalized to forward
        /// slashes, and the file name after the last slash gets a "t_" prefix, e.g.
        /// "Skills\Fire\blast" becomes "t_blast". Slots beyond the unit's skills use the empty
        /// texture path. Loaded sprites are cached by that name, so repeated selections reuse them.
        /// </summary>
        private void SetSkillButtons(TroopItem item)
        {
            if (selectedUnit == null)
            {
                return;
            }

            for (int i = 0; i < SkillImages.Count; i++)
            {
                string skillIconPathModified = AssetsConst.TEXTURE_EMPTY;
                if (i < selectedUnit.skills.Length)
                {
                    skillIconPathModified = selectedUnit.skills[i].IconPath;
                }

                skillIconPathModified = skillIconPathModified.Replace("\\", "/");
                skillIconPathModified =
                    "t_" + skillIconPathModified.Substring(
                        skillIconPathModified.LastIndexOf("/") + 1);
                // skillImage is declared inside the loop, so each asynchronous callback writes to
                // its own slot's image.
                Image skillImage = SkillImages[i];
                if (this.cacheSkills.ContainsKey(skillIconPathModified))
                {
                    skillImage.sprite = this.cacheSkills[skillIconPathModified];
                } else
                {
                    UnitySingleton<AssetsMgr>.Instance.LoadAsset<Texture2D>(skillIconPathModified, (t, result) =>
                    {
                        if (result)
                        {
                            // The sprite is built with the target image's pivot and pixels per
                            // unit. A failed conversion clears the image and is not cached, so the
                            // next selection tries again.
                            Sprite sp = UIUtils.Texture2DToSprite(t, skillImage.rectTransform.pivot, skillImage.pixelsPerUnit);
                            if (sp == null)
                            {
                                skillImage.sprite = null;
                            }
                            else
                            {
                                this.cacheSkills[skillIconPathModified] = sp;
                                skillImage.sprite = this.cacheSkills[skillIconPathModified];
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("failed to load resource: {0}", skillIconPathModified);
                        }

                    }, this);
                }
            }
        }

        /// <summary>
        /// Only the first card of the given troop type is updated.
        /// </summary>
        public void UpdateTroopHPBar(
            ItemIDRef targetTroopType, UnitStats targetTroopStat, bool isDamaged)
        {
            foreach (var card in _SelectedCombatCards)
            {
                if (card.TroopItem.TroopType == targetTroopType)
                {
                    card.UpdateCardHPBar(targetTroopStat.CurHp, targetTroopStat.MaxHp, isDamaged);
                    break;
                }
            }
        }

        /// <summary>
        /// Shows MatchEndAnim and deactivates every other direct child of this view; deeper
        /// children keep their state but are hidden with their parents.
        /// </summary>
        public void ShowEndingAnim()
        {
            foreach (Transform obj in transform)
            {
                if (obj.gameObject.Equals(MatchEndAnim))
                {
                    obj.gameObject.SetActive(true);
                    continue;
                }

                obj.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Uses the enlarged height while any card is toggled and the original height otherwise;
        /// the width is never changed.
        /// </summary>
        public void CheckTroopPanelSize()
        {
            foreach (var card in _SelectedCombatCards)
            {
                if (card.IsToggle)
                {
                    this.CombatCardParent.sizeDelta =
                        new Vector2(this.CombatCardParent.sizeDelta.x, this._InitSize.y * TROOPPANEL_TOGGLE_SCALE);
                    return;
                }
            }

            this.CombatCardParent.sizeDelta =
                new Vector2(this.CombatCardParent.sizeDelta.x, this._InitSize.y);
        }

        /// <summary>
        /// Restores full opacity and the configured text colour, so a new hint replaces one that is
        /// mid-fade. The total countdown is 1 + bufferTime + 2 seconds.
        /// </summary>
        public void ShowCombatHint(string hintMessage, float bufferTime = 0f)
        {
            HintText.text = hintMessage;
            HintImage.gameObject.SetActive(true);
            HintText.gameObject.SetActive(true);
            _HintFadeTimer = HINT_STAY_TIME + bufferTime + HINT_FADE_OUT_TIME;
            _ShowingHintNotification = true;
            HintImage.color = Color.white;
            HintText.color = this.HintTextColor;
        }

        /// <summary>
        /// Returns the card's position among its parent's children, or -1 when no card has that
        /// troop type.
        /// </summary>
        public int GetHeroCardIndex(ItemIDRef troopType)
        {
            foreach (var card in _SelectedCombatCards)
            {
                if (card.TroopItem.TroopType == troopType)
                {
                    return card.transform.GetSiblingIndex();
                }
            }

            return -1;
        }

        public ItemIDRef GetHeroCardTroopTypeByIndex(int index)
        {
            // The index must be within the child count. ItemIDRef.NA is returned only when that
            // child has no SingleCombatCard.
            Transform cardTrans = CombatCardParent.GetChild(index);
            if (cardTrans)
            {
                SingleCombatCard card = cardTrans.GetComponent<SingleCombatCard>();
                if (card)
                {
                    return card.TroopItem.TroopType;
                }
            }

            return ItemIDRef.NA;
        }

        // OnRespawnButtonClicked on a dead hero card
        public bool OnRespawnUnitClicked(SingleCombatCard card)
        {
            // The troop's mana cost is compared with the local team's resource. A cost above the
            // resource shows a hint and plays a sound, and nothing respawns.
            if (card.TroopItem.troopInfo.element.mana >
                CombatManager.Instance.LocalTeam.Resource)
            {
                ShowCombatHint(LOC.TXT("__NOTENOUGHRESOURCES"));
                UnitySingleton<SoundManager>.Instance.PlayAnnouncerSound(AnnouncerVO.NO_RESOURCES);
                return false;
            }
            GameObject curStatue = CombatManager.Instance.LocalTeam.GetStatue(card.TroopItem.ItemId).gameObject;
            UnitySingleton<SoundManager>.Instance
                .PlayCharacterVO(card.TroopItem.TroopType, CharacterVO.SPAWN, curStatue);
            CombatManager.Instance.LocalTeam.RespawnTroop(card.TroopItem);

            // Selects the respawned hero through the normal click path with isRespawn set, then
            // has every card refresh its resource mask now that the respawn has happened.
            OnTroopCardClicked(card, true);

            foreach (var c in _SelectedCombatCards)
            {
                c.ResourceMaskUpdate();
            }

            return true;
        }

        /// <summary>
        /// Set by OnPrepareRespawn and read by ReqSpawnTroop.
        /// </summary>
        private TroopUnit respawnTroop;
        
        /// <summary>
        /// Skill slot waiting for a card click from a CHOOSE_CARD skill; -1 means none is waiting.
        /// </summary>
        private int _skillIndex = -1;

        /// <summary>
        /// Icon sprites keyed by the "t_" file name built in SetSkillButtons; entries are only
        /// added after a successful load and conversion.
        /// </summary>
        private Dictionary<string, Sprite> cacheSkills = new Dictionary<string, Sprite>();
        
    }
}
