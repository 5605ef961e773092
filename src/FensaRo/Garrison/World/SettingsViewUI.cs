/*
 * Binds the settings controls to GameSettings. Awake wires each toggle and slider to its handler,
 * and InitSettings copies the stored values into the controls and closes the sub-pages. Each
 * handler compares the incoming value with the stored one and returns when they match. Only a real
 * change writes GameSettings, informs SoundManager for music and sound, and plays the click.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// World settings screen: music and sound on/off and volume, auto-cast, auto-move, friend,
    /// guild and chat notifications, language, privacy policy and terms. Each control writes
    /// GameSettings at once; WorldManager saves them when the SETTINGS stage ends.
    /// </summary>
    public class SettingsViewUI : ScreenElement
    {
        [Header("Localization")]
        public Text[] AllLocalizationTextField;

        [Header("Settings")]
        public SettingButton MusicButton;
        public SettingButton SoundButton;
        public Slider MusicVolumeSlider;
        public Slider SoundVolumeSlider;
        public SettingButton AutoCastButton;
        public SettingButton AutoMoveButton;
        public SettingButton FriendNotiButton;
        public SettingButton GuildNotiButton;
        public SettingButton ChatNotiButton;

        [Header("Pages")]
        public PrivacyView PrivacyPage;
        public LanguageViewUI LanguagePage;

        void Awake()
        {
            // Listeners are added in Awake, before InitSettings runs, so control changes made
            // there reach these handlers.
            Bind(MusicButton, OnMusicToggled);
            Bind(SoundButton, OnSoundToggled);
            Bind(AutoCastButton, OnAutoCastToggled);
            Bind(AutoMoveButton, OnAutoMoveToggled);
            Bind(FriendNotiButton, OnFriendNotiToggled);
            Bind(GuildNotiButton, OnGuildNotiToggled);
            Bind(ChatNotiButton, OnChatNotiToggled);
            MusicVolumeSlider.onValueChanged.AddListener(OnMusicVolumeChanged);
            SoundVolumeSlider.onValueChanged.AddListener(OnSoundVolumeChanged);
        }

        static void Bind(SettingButton button, UnityAction<bool> action)
        {
            // Each SettingButton needs a Toggle on the same object; otherwise GetComponent returns
            // null and no listener can be added.
            button.GetComponent<Toggle>().onValueChanged.AddListener(action);
        }

        void Start()
        {
            foreach (Text text in AllLocalizationTextField)
                text.text = LOC.TXT("__" + text.name);
        }

        /// <summary>
        /// Shows the current GameSettings. The handlers below ignore a value that equals the
        /// stored one, so this changes nothing.
        /// </summary>
        public void InitSettings()
        {
            MusicButton.ToggleActive(GameSettings.Instance.MusicON);
            SoundButton.ToggleActive(GameSettings.Instance.SoundON);
            // Setting a slider's value fires onValueChanged; the handler then finds the stored
            // value and returns.
            MusicVolumeSlider.value = GameSettings.Instance.MusicVolume;
            SoundVolumeSlider.value = GameSettings.Instance.SoundVolume;
            // A volume slider is locked while its channel is off; the toggle handlers keep this in
            // step afterwards.
            MusicVolumeSlider.interactable = GameSettings.Instance.MusicON;
            SoundVolumeSlider.interactable = GameSettings.Instance.SoundON;
            AutoCastButton.ToggleActive(GameSettings.Instance.AutoCastON);
            AutoMoveButton.ToggleActive(GameSettings.Instance.AutoMoveON);
            FriendNotiButton.ToggleActive(GameSettings.Instance.FriendNotiON);
            GuildNotiButton.ToggleActive(GameSettings.Instance.GuildNotiON);
            ChatNotiButton.ToggleActive(GameSettings.Instance.ChatNotiON);

            // The sub-pages are closed on each entry, so the screen opens on the main settings.
            PrivacyPage.ClosePage();
            LanguagePage.gameObject.SetActive(false);
        }

        public void FinishSettingsView()
        {
            // The sub-pages are also closed on exit, so none is left open for the next visit.
            PrivacyPage.ClosePage();
            LanguagePage.gameObject.SetActive(false);
        }

        public void OnBackClicked()
        {
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_BACK);
            WorldManager.Instance.PushNext(WorldStage.MAIN);
        }

        #region Controls
        public void OnMusicToggled(bool isOn)
        {
            if (GameSettings.Instance.MusicON == isOn)
                return;
            GameSettings.Instance.MusicON = isOn;
            // The slider lock follows the new state; the stored volume is left unchanged.
            MusicVolumeSlider.interactable = isOn;
            SoundManager.Instance.MusicToggleControl();
            PlayToggleSound();
        }

        public void OnSoundToggled(bool isOn)
        {
            if (GameSettings.Instance.SoundON == isOn)
                return;
            GameSettings.Instance.SoundON = isOn;
            // Same order as for music: store the value, lock or unlock the slider, tell
            // SoundManager, then click.
            SoundVolumeSlider.interactable = isOn;
            SoundManager.Instance.SoundToggleControl();
            PlayToggleSound();
        }

        /// <summary>
        /// Volumes run from 0 to 100; the sound engine takes them as a fraction.
        /// </summary>
        public void OnMusicVolumeChanged(float value)
        {
            // The slider's float is truncated before the comparison, so 57.8 is stored as 57, and
            // moves within the same whole step write nothing.
            if (GameSettings.Instance.MusicVolume == (int)value)
                return;
            GameSettings.Instance.MusicVolume = (int)value;
            // The stored int is converted after it is written, so 57 becomes 0.57.
            SoundManager.Instance.MusicVolumeControl(GameSettings.Instance.MusicVolume / 100f);
        }

        public void OnSoundVolumeChanged(float value)
        {
            if (GameSettings.Instance.SoundVolume == (int)value)
                return;
            GameSettings.Instance.SoundVolume = (int)value;
            // As with music, 100 is passed on as 1.0 and 0 as silence.
            SoundManager.Instance.SoundVolumeControl(GameSettings.Instance.SoundVolume / 100f);
        }

        public void OnAutoCastToggled(bool isOn)
        {
            if (GameSettings.Instance.AutoCastON == isOn)
                return;
            // The value is only stored; no manager is told here.
            GameSettings.Instance.AutoCastON = isOn;
            PlayToggleSound();
        }

        public void OnAutoMoveToggled(bool isOn)
        {
            if (GameSettings.Instance.AutoMoveON == isOn)
                return;
            GameSettings.Instance.AutoMoveON = isOn;
            PlayToggleSound();
        }

        public void OnFriendNotiToggled(bool isOn)
        {
            if (GameSettings.Instance.FriendNotiON == isOn)
                return;
            GameSettings.Instance.FriendNotiON = isOn;
            PlayToggleSound();
        }

        public void OnGuildNotiToggled(bool isOn)
        {
            if (GameSettings.Instance.GuildNotiON == isOn)
                return;
            GameSettings.Instance.GuildNotiON = isOn;
            PlayToggleSound();
        }

        public void OnChatNotiToggled(bool isOn)
        {
            if (GameSettings.Instance.ChatNotiON == isOn)
                return;
            GameSettings.Instance.ChatNotiON = isOn;
            PlayToggleSound();
        }
        #endregion

        #region Pages
        public void OnLanguageClicked()
        {
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
            // The language page is only activated; InitSettings and FinishSettingsView hide it
            // again.
            LanguagePage.gameObject.SetActive(true);
        }

        public void OnPrivacyClicked()
        {
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
            // Privacy and terms share one PrivacyView and differ only in which Init is called;
            // ClosePage hides it for both.
            PrivacyPage.InitPrivacy();
        }

        public void OnTermsClicked()
        {
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
            PrivacyPage.InitTerms();
        }
        #endregion

        void PlayToggleSound()
        {
            // Every toggle uses this one click sound, and it plays only after a real change.
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
        }
    }
}
