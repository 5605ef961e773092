/*
 * Shows one troop's card on the combat HUD: avatar, level, respawn cost, HP bar, skill icons and
 * its life or respawn state. It also turns taps into selecting, camera focus or a respawn request.
 * InitCard binds the card to a TroopUnit and the parent CombatViewUI and forces a starting state.
 * UpdateCurrentStage is the single place that changes visuals for the Alive, Dead_EnoughResource
 * and Dead_NotEnoughResource states. Each frame, Update counts down the respawn cooldown that
 * OnDeath starts, starts any registered FX coroutine whose condition holds, and, while the hero is
 * dead and not cooling down, rechecks whether the local team's resource covers the troop's mana
 * cost. UpdateCardHPBar arms a red hit tint that is played through the FX list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CombatType = FensaRo.Garrison.Utils.MySqlSerialization.CombatType;

namespace FensaRo.Garrison.Combat.UI
{
    public class SingleCombatCard : MonoBehaviour
    {
        public Image respawnRoot;
        public Image hpPercent;
        public Image troopAvatar;
        public Image toggleIcon;
        public Text troopLevel;
        public Text respawnCost;
        public Text readyMark;
        public Image[] SkillIcons;

        [Header("UI Fields")] 
        public Image HighlightFrameImage;

        [Header("Skill Elements")] 
        public GameObject[] SkillIconParents;
        
        [Header("Respawn Elements")]
        public Image CoolDownMaskImage;

        [Header("Animation FX Elements")]
        public UnityEngine.Animation OnDeathAnimation;
        public GameObject ReadyToSpawnFX;
        public GameObject HeroSpawnedFX;
        
        [Header("Art Assets")]
        public Material UIGrayscale;
        public CombatImageObject CombatImageAssets;

        /// <summary>
        /// This is only the value before InitCard; InitCard always forces a state.
        /// </summary>
        private SingleCombatCardState currentState = SingleCombatCardState.Dead_EnoughResource;
        private CombatViewUI _ParentView;

        /// <summary>
        /// OnDeath sets this when the map allows respawn, and TimerMaskUpdate clears it once
        /// _CoolDownTimer reaches _TroopCoolDownTime. While it is set, a click only shows a hint
        /// and ResourceMaskUpdate does nothing.
        /// </summary>
        private bool _CoolingDown;
        private float _CoolDownTimer;
        /// <summary>
        /// Taken from troopInfo.element.spawn in InitCard and used as the cooldown length in
        /// seconds.
        /// </summary>
        private float _TroopCoolDownTime;

        [HideInInspector]
        public TroopItem TroopItem { get; set; }

        /// <summary>
        /// Stays -1 until InitCard; GetCurrentHealthPercentage uses it to find the runtime unit.
        /// </summary>
        private int troopNetworkId = -1;

        private bool isWaitingForDoubleClick;
        private float elapsedTime;

        #region Troop Buff FX
        /// <summary>
        /// Entries polled every frame by BuffFXUpdate; Start registers the take-damage tint as the
        /// first one.
        /// </summary>
        private List<FXEvent> _AllFX = new List<FXEvent>();
        public bool IsToggle { get; private set; }

        //------------------TakeDamageFX-------------------
        private bool _IsTakenDamage;
        /// <summary>
        /// Seconds left in the window after a hit. UpdateCardHPBar sets it and
        /// TakeDamageFXCondition counts it down.
        /// </summary>
        private float _TakeDamageTimer;
        /// <summary>
        /// Input to Mathf.PingPong for the tint: the tint rises from 0 to 1 and falls back as this
        /// runs from 0 to 2. It is reset to 0 when a round ends.
        /// </summary>
        private float _PingpongTimer;
        /// <summary>
        /// Set from a tint round's first step until its end, so the condition refuses to start an
        /// overlapping round.
        /// </summary>
        private bool _IsPlayingTakeDamageFX;

        private const float FX_TAKEDAMAGE_TIME = 2f;
        /// <summary>
        /// The tint timer gains deltaTime × 2/1.5 per step; with a 0.02 step that is about 0.027
        /// per frame.
        /// </summary>
        private const float FX_PINGPONG_ROUNDTIME = 1.5f;
        /// <summary>
        /// A round ends once the timer has passed 1 and the ping-pong value falls below 0.1 on the
        /// way back, so when the timer is past 1.9.
        /// </summary>
        private const float PINGPONG_ROUND_ENDTIME = 0.1f;
        private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

        #endregion

        private const float CARD_TOGGLE_SCALE = 1.2f;

        private Vector3 TOGGLE_SCALE = new Vector3(1.15f, 1.15f, 1.15f);

        /// <summary>
        /// The string must match the coroutine's method name, because BuffFXUpdate starts it with
        /// StartCoroutine(string); renaming PlayTakeDamageFX without this string stops the tint
        /// from playing.
        /// </summary>
        private void Start()
        {
            IsToggle = false;
            EnableFX("PlayTakeDamageFX", TakeDamageFXCondition);
        }

        /// <summary>
        /// Deactivating the object stops its coroutines before PlayTakeDamageFX reaches the line
        /// that clears this flag. Clearing it here keeps TakeDamageFXCondition from staying
        /// blocked.
        /// </summary>
        private void OnDisable()
        {
            _IsPlayingTakeDamageFX = false;
        }

        // Update is called once per frame
        void Update()
        {
            TimerMaskUpdate();
            BuffFXUpdate();
            ResourceMaskUpdate();
        }

        private void TimerMaskUpdate()
        {
            if (!_CoolingDown)
                return;

            if (_CoolDownTimer < _TroopCoolDownTime)
            {
                _CoolDownTimer += Time.deltaTime;
                // The mask drains from full to empty; with a 10-second cooldown, after 4 seconds
                // the fill is 1 − 4/10 = 0.6.
                CoolDownMaskImage.fillAmount = (1 - _CoolDownTimer / _TroopCoolDownTime);
            }
            else
            {
                _CoolingDown = false;
                _CoolDownTimer = 0;
                CoolDownMaskImage.fillAmount = 0;
                // Forced because the state has not changed, yet the respawn button and ready mark
                // depend on _CoolingDown, which has just become false.
                UpdateCurrentStage(currentState, true);
            }
        }

        private void BuffFXUpdate()
        {
            foreach (var buff in _AllFX)
            {
                if (buff.IsEnabled)
                {
                    // A null condition means the entry starts every frame. The take-damage
                    // condition returns false while a round is playing, which keeps rounds from
                    // piling up.
                    if (buff.FXCondition == null || buff.FXCondition())
                    {
                        StartCoroutine(buff.FXPlay);
                    }
                }
            }
        }

        public void ResourceMaskUpdate()
        {
            // if the hero is alive, no resource check is needed, automatically return
            if (currentState == SingleCombatCardState.Alive)
            {
                return;
            }
            
            // if it is cooling down, automatically return
            if (_CoolingDown)
            {
                return;
            }

            // in the tutorial, disable this check until the player collects the first resource
            if (GameFlow.Instance._CombatSettings.Type == CombatType.CASUAL &&
                GameFlow.Instance.CurrentTutorialStage == 2 &&
                CombatManager.Instance.LocalTeam.TeamResPoints.Count == 0)
            {
                return;
            }
            
            // UpdateCurrentStage returns early when the state is unchanged, so calling this every
            // frame only redraws when the resource crosses the mana cost.
            if ((float)TroopItem.troopInfo.element.mana > CombatManager.Instance.LocalTeam.Resource)
            {
                UpdateCurrentStage(SingleCombatCardState.Dead_NotEnoughResource);
            }
            else
            {
                UpdateCurrentStage(SingleCombatCardState.Dead_EnoughResource);
            }
        }

        private void EnableFX(string targetCoroutine, Func<bool> targetCondition)
        {
            FXEvent fxEvent = new FXEvent();
            fxEvent.IsEnabled = true;
            fxEvent.FXPlay = targetCoroutine;
            fxEvent.FXCondition = targetCondition;
            
            _AllFX.Add(fxEvent);
        }

        private IEnumerator PlayTakeDamageFX()
        {
            // This runs synchronously inside StartCoroutine before the first yield, so the next
            // frame's condition check already sees the round as playing.
            _IsPlayingTakeDamageFX = true;
            // The ratio is computed once before the loop, so a leftover timer from an interrupted
            // round decides the first loop test.
            var lerpRatio = Mathf.PingPong(_PingpongTimer, 1);
            while (!(lerpRatio < PINGPONG_ROUND_ENDTIME && _PingpongTimer >= 1f))
            {
                // stop the fx once the hero is no longer alive
                if (currentState != SingleCombatCardState.Alive)
                {
                    break;
                }

                // The timer only moves when timeScale is at least 1, and then by the fixed step
                // once per frame, not by the frame's real duration. With a slower timeScale the
                // timer stays put and the loop only leaves when the hero stops being Alive.
                var deltaTime = Time.timeScale < 1f ? 0.0f : Time.fixedDeltaTime;
                _PingpongTimer += deltaTime * (2.0f / FX_PINGPONG_ROUNDTIME);
                lerpRatio = Mathf.PingPong(_PingpongTimer, 1);

                var targetColor = troopAvatar.color;
                targetColor = Color.Lerp(Color.white, Color.red, lerpRatio);
                troopAvatar.color = targetColor;
                
                yield return new WaitForEndOfFrame();
            }

            // The avatar must be back to exactly white and the flag cleared, or
            // TakeDamageFXCondition will refuse the next round.
            troopAvatar.color = Color.white;
            _PingpongTimer = 0;
            _IsPlayingTakeDamageFX = false;
            yield return null;
        }

        /// <summary>
        /// True only while a recent hit's countdown is still running and no tint round is in
        /// progress (none is playing and the avatar is plain white). The 2-second window is counted
        /// down here, so it only ticks while this is polled.
        /// </summary>
        private bool TakeDamageFXCondition()
        {
            if (!_IsTakenDamage)
            {
                return false;
            }

            _TakeDamageTimer -= Time.deltaTime;
            if (_TakeDamageTimer < 0)
            {
                _TakeDamageTimer = 0;
                _IsTakenDamage = false;
                return false;
            }
            
            if (troopAvatar.color != Color.white || _IsPlayingTakeDamageFX)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each damaging update restarts the 2-second window. Tint rounds keep starting one after
        /// another while the window is open, and a non-damaging update only moves the bar.
        /// </summary>
        public void UpdateCardHPBar(float curHP, float maxHP, bool isDamaged)
        {
            hpPercent.fillAmount = curHP / maxHP;
            if (isDamaged)
            {
                _IsTakenDamage = isDamaged;
                _TakeDamageTimer = FX_TAKEDAMAGE_TIME;
            }
        }

        /// <summary>
        /// The cooldown check comes before the state check, so a dying hero on cooldown only gets
        /// the hint. An Alive hero is selected, and any other state is treated as a respawn
        /// request.
        /// </summary>
        public void OnClicked()
        {
            SoundManager.Instance.PlayCombatUISound(CombatUISFX.COMBAT_HEROSELECT_2);

            if (_CoolingDown)
            {
                _ParentView.ShowCombatHint(LOC.TXT("__HEROONCOOLDOWN"));
                SoundManager.Instance.PlayAnnouncerSound(AnnouncerVO.COOLDOWN);
            }
            else if (currentState == SingleCombatCardState.Alive)
            {
                // Quick matches skip the camera focus but still report the card click to the
                // parent.
                if (GameFlow.Instance._CombatSettings.Type != CombatType.QUICKMATCH)
                {
                    CombatManager.Instance.FocusOnLocalHero(TroopItem.TroopType);
                }
                _ParentView.OnTroopCardClicked(this);
            }
            else
            {
                // player choose to respawn
                if (_ParentView.OnRespawnUnitClicked(this))
                {
                    HeroSpawnedFX.SetActive(true);
                    UpdateCurrentStage(SingleCombatCardState.Alive);
                    StartCoroutine(ResetHeroSpawnedFX());
                }
            }
        }
        
        public void InitCard(CombatViewUI parent, TroopUnit unit)
        {
            _ParentView = parent;
            
            TroopItem item = unit.m_troopItem;
            TroopItem = item;
            troopNetworkId = unit.NetworkID;
            
            Debug.Log("SingleCombatCard InitCard : "+item.Name);

            // The thumbnail name is "t_Thumbnails_" plus the troop type with only its first letter
            // capitalised; for example, a type that prints as "KNIGHT" loads
            // "t_Thumbnails_Knight". The sprite is assigned in the callback, so it may appear
            // after InitCard returns.
            AssetsMgr.Instance.LoadAsset<Texture2D>("t_Thumbnails_" + item.TroopType.ToString().Substring(0, 1).ToUpper() + (item.TroopType.ToString().Substring(1).ToLower()) 
                    , (obj, result) => 
                    {
                        if (result)
                        {      
                            troopAvatar.sprite = UIUtils.Texture2DToSprite(obj, troopAvatar.rectTransform.pivot, troopAvatar.pixelsPerUnit);
                        }
                        else
                        { 
                            Debug.Log(item.TroopType.ToString() + " is not here!");
                        }
                    }, this);

            troopLevel.text = item.level.ToString();
            // The mana cost is shown divided by 100 with integer truncation; for example, 350 mana
            // shows "3".
            respawnCost.text = ((int)item.troopInfo.element.mana / 100).ToString();
            _TroopCoolDownTime = item.troopInfo.element.spawn;
            
            SetSkillIcons(unit);
            
            // Stops a death animation left over from an earlier binding before the card is reused.
            OnDeathAnimation.Stop();
            OnDeathAnimation.enabled = true;
            
            // Quick-match cards always start Alive. Elsewhere an inactive unit starts as dead and
            // unaffordable, and ResourceMaskUpdate can switch it to the affordable state on the
            // next frame.
            if (GameFlow.Instance._CombatSettings.Type == CombatType.QUICKMATCH)
            {
                UpdateCurrentStage(SingleCombatCardState.Alive, true);
            }
            else
            {
                if (unit.gameObject.activeInHierarchy)
                {
                    UpdateCurrentStage(SingleCombatCardState.Alive, true);
                }
                else
                {
                    UpdateCurrentStage(SingleCombatCardState.Dead_NotEnoughResource, true);
                }
            }

            Toggle(false);
        }

        /// <summary>
        /// Without force, a call with the current state is ignored; callers pass force when
        /// something other than the state, such as _CoolingDown, changed what should be shown.
        /// </summary>
        internal void UpdateCurrentStage(SingleCombatCardState nextStage, bool force = false)
        {
            // if already this state or not forced update, no need to update
            if (!force && currentState == nextStage)
            {
                return;
            }
            
            currentState = nextStage;
            switch (currentState)
            {
                case SingleCombatCardState.Alive:
                    respawnRoot.gameObject.SetActive(false);
                    readyMark.gameObject.SetActive(false);
                    // Reads the live HP, because the dead states leave the bar at 0.
                    hpPercent.fillAmount = GetCurrentHealthPercentage();
                    
                    ReadyToSpawnFX.SetActive(false);
                    OnDeathAnimation.enabled = true;
                    troopAvatar.material = null;
                    // Every state branch writes SkillIcons[0] and [1], so the array needs at least
                    // two entries.
                    SkillIcons[0].material = null;
                    SkillIcons[1].material = null;
                    break;
                case SingleCombatCardState.Dead_EnoughResource:
                    troopAvatar.material = UIGrayscale;
                    SkillIcons[0].material = UIGrayscale;
                    SkillIcons[1].material = UIGrayscale;
                    hpPercent.fillAmount = 0f;
                    
                    HeroSpawnedFX.SetActive(false);
                    // Quick matches never show the ready-to-spawn effect.
                    ReadyToSpawnFX.SetActive(GameFlow.Instance._CombatSettings.Type != CombatType.QUICKMATCH);
                    if (_CoolingDown || !CombatManager.Instance.MapConfig.EnableTroopRespawn) // cooling down
                    {
                        // The respawn button and ready mark stay hidden while cooling down or when
                        // the map disables respawn.
                        respawnRoot.gameObject.SetActive(false);
                        readyMark.gameObject.SetActive(false);
                    }
                    else
                    {
                        readyMark.gameObject.SetActive(true);
                        
                        respawnRoot.gameObject.SetActive(true);
                        respawnRoot.material = null;
                    }
                    break;
                case SingleCombatCardState.Dead_NotEnoughResource:
                    readyMark.gameObject.SetActive(false);
                    
                    troopAvatar.material = UIGrayscale;
                    SkillIcons[0].material = UIGrayscale;
                    SkillIcons[1].material = UIGrayscale;
                    hpPercent.fillAmount = 0f;
                    
                    HeroSpawnedFX.SetActive(false);
                    ReadyToSpawnFX.SetActive(false);
                    if (_CoolingDown || !CombatManager.Instance.MapConfig.EnableTroopRespawn) // cooling down
                    {
                        respawnRoot.gameObject.SetActive(false);
                    }
                    else
                    {
                        respawnRoot.gameObject.SetActive(true);
                        // The button is still shown, but grayed out, when the team cannot afford
                        // the troop.
                        respawnRoot.material = UIGrayscale;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns 1 (full) when no runtime unit is found; for example, CurHp 30 and MaxHp 120 give
        /// 0.25.
        /// </summary>
        private float GetCurrentHealthPercentage()
        {
            var runtimeUnit = CombatUnitManager.Instance.GetTroopById(troopNetworkId);
            var hpPercentage = 1f;

            if (runtimeUnit != null)
            {
                hpPercentage = runtimeUnit.UnitStats.CurHp / runtimeUnit.UnitStats.MaxHp;
            }

            return hpPercentage;
        }

        private IEnumerator ResetHeroSpawnedFX()
        {
            // Needs a ParticleSystem on HeroSpawnedFX and waits one run of its main duration
            // before hiding it.
            var fxDuration = HeroSpawnedFX.GetComponent<ParticleSystem>().main.duration;
            yield return new WaitForSeconds(fxDuration);

            HeroSpawnedFX.SetActive(false);
            Debug.Log("Hero Spawn FX reset! : "+TroopItem.Name);
        }

        /// <summary>
        /// SkillIcons and SkillIconParents are indexed together. A slot with no skill, or with the
        /// empty texture, gets its parent hidden. For other slots, the icon path has its
        /// backslashes turned into slashes, keeps only the last segment and gets "t_" in front; for
        /// example, "Skills\Fire\Blast" loads "t_Blast".
        /// </summary>
        private void SetSkillIcons(TroopUnit unit)
        {
            for (var i = 0; i < SkillIcons.Length; i++)
            {
                var path = AssetsConst.TEXTURE_EMPTY;
                if (i < unit.skills.Length)
                {
                    path = unit.skills[i].IconPath;
                }
                if (i >= unit.skills.Length || path == AssetsConst.TEXTURE_EMPTY)
                {
                    SkillIconParents[i].SetActive(false);
                    continue;
                }
                else
                {
                    path = path.Replace(@"\", @"/");
                    path = "t_" + path.Substring((path.LastIndexOf("/") + 1));
                    
                    // A local copy for the callback, since the for-loop variable i is shared
                    // across iterations and would have moved on by the time the asset loads.
                    Image skillImage = SkillIcons[i];
                    AssetsMgr.Instance.LoadAsset<Texture2D>(path,
                        (t, result) =>
                        {
                            if (result)
                            {
                                skillImage.sprite = UIUtils.Texture2DToSprite(t,
                                    skillImage.rectTransform.pivot,
                                    skillImage.pixelsPerUnit);
                            }
                            else
                            {
                                Debug.LogErrorFormat("failed to load resource: {0}", path);
                            }
                        }, this);
                }
            }
        }


        /// <summary>
        /// Shows the highlight frame and toggle icon only while the card is selected.
        /// </summary>
        public void Toggle(bool isToggle)
        {
            IsToggle = isToggle;
            HighlightFrameImage.gameObject.SetActive(IsToggle);
            toggleIcon.gameObject.SetActive(IsToggle);
        }

        /// <summary>
        /// Called when this unit dies; starts the respawn cooldown when respawning is enabled.
        /// </summary>
        public void OnDeath()
        {
            // A second death report during an active cooldown is ignored, so the cooldown is not
            // restarted.
            if (_CoolingDown) 
                return;

            if (CombatManager.Instance.MapConfig.EnableTroopRespawn)
            {
                _CoolingDown = true;
            }
            else
            {
                _CoolingDown = false;
                // Without respawn, the card's Button is switched off so the dead hero cannot be
                // tapped again.
                GetComponent<Button>().enabled = false;
            }

            // Every death lands in the unaffordable state first. After the cooldown,
            // TimerMaskUpdate and ResourceMaskUpdate move the card to the state that matches the
            // resource.
            UpdateCurrentStage(SingleCombatCardState.Dead_NotEnoughResource);
            
            OnDeathAnimation.enabled = true;
            OnDeathAnimation.Play();
            
            // The cooldown restarts from zero, and clearing the damage window stops any further
            // tint rounds.
            _CoolDownTimer = 0;
            _TakeDamageTimer = 0;
            Toggle(false);
        }

        public void DeactivateAllSkillIcons()
        {
            foreach(var skillIcon in SkillIcons)
            {
                skillIcon.material = UIGrayscale;
            }
        }

        /// <summary>
        /// An icon is in color only when the hero is Alive and the skill's cooldown has reached 1.0
        /// or more; otherwise it is grayscale.
        /// </summary>
        public void ToggleSkillIcon(int skillIndex, float coolDownPercentage)
        {
            var toggleToColored =  currentState == SingleCombatCardState.Alive && coolDownPercentage >= 1.0f;

            SkillIcons[skillIndex].material = toggleToColored ? null : UIGrayscale;
        }
    }
}
