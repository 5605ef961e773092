/*
 * Drives the in-combat pause panel. Each time the panel is enabled, it shows the mask and rebuilds
 * every toggle and volume slider from GameSettings. Each UI callback writes a changed value back
 * to GameSettings, forwards it to CombatManager or SoundManager, then reruns the matching Init
 * method to restyle the controls. Greyed-out looks come from EnableGraphic and the UIGrayscale
 * material, so every Init method sets both the on look and the off look explicitly. Quitting goes
 * through a warning popup whose confirm action logs an analytics event for the combat type, sends
 * a room variable to the server and moves the combat back to the GAMING stage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Utils;
using DG.Tweening;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Utils;
using System;

namespace FensaRo.Garrison.Combat.UI
{
    public class PauseMenu : ScreenElement
    {
        [Header("Component Reference")]
        [SerializeField]
        private GameObject m_mask;
        /// <summary>
        /// Each Text here gets its string in Start from a localization key built from its
        /// GameObject name.
        /// </summary>
        public Text[] m_allLocalizationTextField;
        /// <summary>
        /// EnableGraphic and the volume Init methods apply this material to grey out disabled
        /// controls; setting the material to null restores the default UI material.
        /// </summary>
        public Material UIGrayscale;

        #region Local Setting UI References
        /// <summary>
        /// Each setting row pairs a 0/1 slider used as an on/off switch with the Image that shows
        /// its state. Music and sound also have a volume slider whose handle and fill are restyled
        /// from the stored volume.
        /// </summary>
        [Header("Auto Move")]
        public Slider AutoMoveSlider;
        public Image AutoMoveToggle;
        public Text AutoMoveText;

        [Header("Auto Target")]
        public Slider AutoTargetSlider;
        public Image AutoTargetToggle;

        [Header("Music")]
        public Slider MusicSlider;
        public Image MusicToggle;
        public Slider MusicVolumeSlider;
        public Image MusicVolumeHandle;
        public Image MusicVolumeFill;

        [Header("Sound")]
        public Slider SoundSlider;
        public Image SoundToggle;
        public Slider SoundVolumeSlider;
        public Image SoundVolumeHandle;
        public Image SoundVolumeFill;
        #endregion

        #region MonoBehaviour
        private void Awake()
        {
            NullCheck();
        }

        /// <summary>
        /// Logs a warning naming this object when the mask is unassigned; no other field is
        /// checked.
        /// </summary>
        private void NullCheck()
        {
            if (m_mask == null)
            {
                Debug.LogWarning($"{name}: missing reference");
            }
        }

        private void Start()
        {
            LocalizeAllTexts();
        }

        /// <summary>
        /// Builds each key as two underscores plus the Text object's name, so a Text named RESUME
        /// is looked up as __RESUME. It runs once from Start, so texts are not localized again on
        /// later enables.
        /// </summary>
        private void LocalizeAllTexts()
        {
            for (int i = 0; i < m_allLocalizationTextField.Length; i++)
            {
                m_allLocalizationTextField[i].text = LOC.TXT($"__{m_allLocalizationTextField[i].name}");
            }
        }

        /// <summary>
        /// Runs on every open, so the controls match GameSettings even if settings changed since
        /// the last pause. InitMusicVolume and InitSoundVolume run after InitMusic and InitSound,
        /// so each volume slider value is set from GameSettings even when its channel is off.
        /// </summary>
        private void OnEnable()
        {
            m_mask.SetActive(true);
            InitAutoMove();
            InitAutoTarget();
            InitMusic();
            InitMusicVolume();
            InitSound();
            InitSoundVolume();
        }

        private void OnDisable()
        {
            m_mask.SetActive(false);
        }
        #endregion
        /// <summary>
        /// Enabled resets the graphic to white with the default material; disabled applies a
        /// tinted, partly transparent colour plus the UIGrayscale material. Both branches set both
        /// properties, so a control can switch looks in either direction.
        /// </summary>
        private void EnableGraphic(Graphic graphic,bool enabled)
        {
            if (enabled)
            {
                graphic.color = Color.white;
                graphic.material = null;
            }
            else
            {
                graphic.color = new Color32(176, 145, 145, 200);
                graphic.material = UIGrayscale;
            }
        }

        /// <summary>
        /// Auto move can only be changed by the player in PVP and CASUAL combat. In any other mode
        /// the slider is forced to 1, greyed out and has its BoolSliderToggle disabled, so it looks
        /// locked on and cannot be switched.
        /// </summary>
        private void InitAutoMove()
        {
            if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == MySqlSerialization.CombatType.PVP || UnitySingleton<GameFlow>.Instance._CombatSettings.Type == MySqlSerialization.CombatType.CASUAL)
            {
                // The label colour and material are restored here because an earlier open in a
                // locked mode may have greyed this same Text.
                AutoMoveText.color = new Color32(244, 244, 244, 255);
                AutoMoveText.material = null;

                if (GameSettings.Instance.AutoMoveON)
                {
                    AutoMoveSlider.value = 1f;
                    EnableGraphic(AutoMoveToggle, true);
                }
                else
                {
                    AutoMoveSlider.value = 0f;
                    EnableGraphic(AutoMoveToggle, false);
                }

                AutoMoveSlider.GetComponent<BoolSliderToggle>().enabled = true;
            }
            else
            {
                EnableGraphic(AutoMoveText, false);
                AutoMoveSlider.value = 1f;
                EnableGraphic(AutoMoveToggle, false);
                AutoMoveSlider.GetComponent<BoolSliderToggle>().enabled = false;
            }
        }

        /// <summary>
        /// Mirrors GameSettings.AutoCastON onto the auto target slider and toggle image; unlike
        /// auto move, it is editable in every combat mode.
        /// </summary>
        private void InitAutoTarget()
        {
            if (GameSettings.Instance.AutoCastON)
            {
                AutoTargetSlider.value = 1f;
                EnableGraphic(AutoTargetToggle, true);
            }
            else
            {
                AutoTargetSlider.value = 0f;
                EnableGraphic(AutoTargetToggle, false);
            }
        }

        /// <summary>
        /// With music on, the volume controls are unlocked and InitMusicVolume then refines their
        /// look by the stored volume. With music off, the volume slider is made non-interactive,
        /// its handle greyed and its fill hidden.
        /// </summary>
        private void InitMusic()
        {
            if (GameSettings.Instance.MusicON)
            {
                MusicSlider.value = 1f;

                EnableGraphic(MusicToggle,true);
                MusicVolumeSlider.interactable = true;
                MusicVolumeHandle.material = null;
                MusicVolumeFill.gameObject.SetActive(true);

                InitMusicVolume();
            }
            else
            {
                MusicSlider.value = 0f;
                EnableGraphic(MusicToggle, false);
                MusicVolumeSlider.interactable = false;
                MusicVolumeHandle.material = UIGrayscale;
                MusicVolumeFill.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Handle and fill look active only when the volume is above zero and music is on. For
        /// example, volume 0 with music on still greys the handle and hides the fill, while the
        /// slider itself stays interactive.
        /// </summary>
        private void InitMusicVolume()
        {
            MusicVolumeSlider.value = GameSettings.Instance.MusicVolume;

            if (GameSettings.Instance.MusicVolume > 0 && GameSettings.Instance.MusicON)
            {
                EnableGraphic(MusicVolumeHandle, true);
                MusicVolumeFill.gameObject.SetActive(true);
            }
            else
            {
                EnableGraphic(MusicVolumeHandle, false);
                MusicVolumeFill.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same pattern as InitMusic, applied to the sound-effect controls.
        /// </summary>
        private void InitSound()
        {
            if (GameSettings.Instance.SoundON)
            {
                SoundSlider.value = 1f;

                EnableGraphic(SoundToggle, true);
                SoundVolumeSlider.interactable = true;
                SoundVolumeHandle.material = null;
                SoundVolumeFill.gameObject.SetActive(true);

                InitSoundVolume();
            }
            else
            {
                SoundSlider.value = 0f;

                EnableGraphic(SoundToggle, false);
                SoundVolumeSlider.interactable = false;
                SoundVolumeHandle.material = UIGrayscale;
                SoundVolumeFill.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same rule as InitMusicVolume: the active look appears only when SoundVolume is above
        /// zero and SoundON is true.
        /// </summary>
        private void InitSoundVolume()
        {
            SoundVolumeSlider.value = GameSettings.Instance.SoundVolume;

            if (GameSettings.Instance.SoundVolume > 0 && GameSettings.Instance.SoundON)
            {
                EnableGraphic(SoundVolumeHandle, true);
                SoundVolumeFill.gameObject.SetActive(true);
            }
            else
            {
                EnableGraphic(SoundVolumeHandle, false);
                SoundVolumeFill.gameObject.SetActive(false);
            }
        }
        #region UI Event Listener
        /// <summary>
        /// Ignored outside PVP and CASUAL, matching the lock applied in InitAutoMove. The new state
        /// is saved first, then passed to CombatManager, then the visuals are refreshed and a
        /// confirm sound plays.
        /// </summary>
        public void OnAutoMoveClicked(float value)
        {
            if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == MySqlSerialization.CombatType.PVP || UnitySingleton<GameFlow>.Instance._CombatSettings.Type == MySqlSerialization.CombatType.CASUAL)
            {
                // Only an exact 1f counts as on; any other slider value is off. The check below
                // makes a call with an unchanged state do nothing, so repeated calls play no extra
                // sound.
                bool toggleValue = value == 1f ? true : false;
                if (GameSettings.Instance.AutoMoveON != toggleValue)
                {
                    GameSettings.Instance.AutoMoveON = toggleValue;
                    CombatManager.Instance.SwitchAutoMove(GameSettings.Instance.AutoMoveON);
                    InitAutoMove();

                    SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
                }
            }
        }

        public void OnAutoTargetClicked(float value)
        {
            bool toggleValue = value == 1f ? true : false;
            if (GameSettings.Instance.AutoCastON != toggleValue)
            {
                GameSettings.Instance.AutoCastON = toggleValue;
                InitAutoTarget();
                SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
            }

        }

        /// <summary>
        /// Stores the new state before InitMusic and MusicToggleControl run, so the restyled
        /// controls reflect it.
        /// </summary>
        public void OnMusicClicked(float value)
        {
            bool toggleValue = value == 1f ? true : false;
            if (GameSettings.Instance.MusicON != toggleValue)
            {
                GameSettings.Instance.MusicON = toggleValue;
                InitMusic();
                SoundManager.Instance.MusicToggleControl();
                SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
            }
        }

        /// <summary>
        /// The stored volume is cast to a whole number, while SoundManager receives the value
        /// divided by 100: a value of 75 stores 75 and sends 0.75. No confirm sound plays here.
        /// </summary>
        public void OnMusicVolumeClicked(float value)
        {
            if (GameSettings.Instance.MusicVolume != value)
            {
                GameSettings.Instance.MusicVolume = (int)value;
                InitMusicVolume();
                SoundManager.Instance.MusicVolumeControl(value / 100);
            }
        }

        /// <summary>
        /// Same flow as OnMusicClicked, for the sound-effect setting.
        /// </summary>
        public void OnSoundClicked(float value)
        {
            bool toggleValue = value == 1f ? true : false;
            if (GameSettings.Instance.SoundON != toggleValue)
            {
                GameSettings.Instance.SoundON = toggleValue;
                InitSound();
                SoundManager.Instance.SoundToggleControl();
                SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
            }
        }

        /// <summary>
        /// Same conversion as OnMusicVolumeClicked: stored through an int cast and sent to
        /// SoundManager divided by 100.
        /// </summary>
        public void OnSoundVolumeClicked(float value)
        {
            if (GameSettings.Instance.SoundVolume != value)
            {
                GameSettings.Instance.SoundVolume = (int)value;
                InitSoundVolume();
                SoundManager.Instance.SoundVolumeControl(value / 100);
            }
        }

        /// <summary>
        /// Nothing is surrendered here. The popup's first action calls SurrenderRequest and the
        /// second is an empty action, so only the first choice leads to a surrender request.
        /// </summary>
        public void OnQuitMatchClicked()
        {
            string popUpTitle = LOC.TXT("__WARNING");
            string popUpContent = LOC.TXT("__SURRENDERWARNING");
            UIMessageView.IconType popUpIconType = UIMessageView.IconType.WARNING;
            bool isSignInPopUp = false;

            List<UnityEngine.Events.UnityAction> buttonFuntions = new List<UnityEngine.Events.UnityAction>();
            buttonFuntions.Add(delegate { SurrenderRequest(); });
            buttonFuntions.Add(delegate { });
            UIMessageView.Show(popUpTitle, popUpContent, popUpIconType, isSignInPopUp, buttonFuntions);
        }

        public void OnRestartClicked()
        {
            UnitySingleton<GameFlow>.Instance.RestartCombat();
        }

        /// <summary>
        /// CASUAL combat shows the tutorial UI again before the combat flow returns to the GAMING
        /// stage.
        /// </summary>
        public void OnResumeClicked()
        {
            if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == MySqlSerialization.CombatType.CASUAL)
            {
                CombatManager.Instance.TutorialManager.ToggleTutorialUI(true);
            }
            CombatManager.Instance.PushNext(CombatStage.GAMING);
        }

        /// <summary>
        /// Runs only from the quit popup's confirm action. It first records a quit event matching
        /// the current combat and match type; CASUAL logs nothing and skips the tutorial instead,
        /// and unlisted types log nothing. It then sends the room variable update and moves the
        /// combat flow to GAMING, whatever the type.
        /// </summary>
        private void SurrenderRequest()
        {
            switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
            {
                case MySqlSerialization.CombatType.PVP:
                    // PVP quits also report the elapsed combat time rounded to a whole number, so
                    // 83.6 becomes 84.
                    UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.pvp_quit, Mathf.RoundToInt(CombatManager.Instance.CombatTimer));
                    break;
                case MySqlSerialization.CombatType.QUICKMATCH:
                    // Quick matches are logged by match type; match types other than STANDARD and
                    // WEEKLY_BOSS_MATCH are not logged.
                    switch (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType)
                    {
                        case MySqlSerialization.MatchType.STANDARD:
                            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.quickmatch_quit);
                            break;

                        case MySqlSerialization.MatchType.WEEKLY_BOSS_MATCH:
                            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.siegemode_quit);
                            break;

                        default:
                            break;
                    }
                    break;
                case MySqlSerialization.CombatType.CAMPAIGN:
                    UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.pve_quit);
                    break;

                case MySqlSerialization.CombatType.CASUAL:
                    CombatManager.Instance.TutorialManager.SkipTutorial();
                    break;
            }

            //Send to server who quits the match
            var command = NMServerCommand<NMOperation.UpdateRoomVariables.EventRequest, NMOperation.UpdateRoomVariables.EventResponse>.CreateCommand<NMOperation.UpdateRoomVariables>();
            command.Request.AddVariable(new RoomVariable((byte)26, true));
            UnitySingleton<NetworkManager>.Instance.QueryServerEvent(command, false);
            // The stage change follows the request directly; the server's reply is not read in
            // this method.
            CombatManager.Instance.PushNext(CombatStage.GAMING);
        }
        #endregion
    }
}
