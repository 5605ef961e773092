/*
 * Runs a language picker screen. On Start it fills the listed text fields with localized strings
 * and highlights the button whose language matches the current setting. English and Simplified
 * Chinese ask for confirmation, then write the choice to save data, close the screen and restart
 * the game. Every other handler only sets the in-memory language, writes a fixed native name into
 * the label and closes the screen, without saving or restarting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Manager;
using DG.Tweening;

namespace FensaRo.Garrison.World
{
    public class LanguageViewUI : ScreenElement
    {
        /// <summary>
        /// Label that the direct-select handlers overwrite with the chosen language's native name.
        /// </summary>
        public Text m_LanguageText;
        /// <summary>
        /// Each entry is looked up under the key "__" plus its object name; the entries are filled
        /// in Start and not again.
        /// </summary>
        public Text[] m_allLocalizationTextField;
        public Transform LanguageButtonParent;

        /// <summary>
        /// Texts are localized and the current language is highlighted once, on Start. Reopening
        /// the screen does not refresh them.
        /// </summary>
        void Start()
        {
            LocalizeAllTexts();
            InitActiveLanguage();
        }

        void LocalizeAllTexts()
        {
            foreach(Text textField in m_allLocalizationTextField)
                textField.text = LOC.TXT("__" + textField.name);
        }

        void InitActiveLanguage()
        {
            // Only direct children of LanguageButtonParent are checked. Children without a
            // LanguageButton are skipped.
            foreach(Transform i in LanguageButtonParent)
            {
                LanguageButton button = i.GetComponent<LanguageButton>();

                // Unity's bool conversion is false for a missing or destroyed component. Matching
                // buttons get the highlight turned on and all others get it turned off, so an
                // earlier highlight is always cleared.
                if(button)
                    button.ToggleHighlight(button.MyLanguageSetting == GameSettings.Instance.Language);
            }
        }

        public void OnBackClicked()
        {
            gameObject.SetActive(false);
        }

        void SaveLanguage(LanguageSetting targetLanguage)
        {
            var data = FensaRo.Utils.SaveLoad.Load();
            // If no save data loads, the language stays unchanged and the only action offered
            // restarts the game.
            if(data == null)
            {
                UIMessageView.Show(LOC.TXT("__ERROR"), LOC.TXT("__CLIENTERROR"), UIMessageView.IconType.Error, false, new List<UnityAction>{() => { GameFlow.RestartGame(); }});
                return;
            }

            // The choice is written to the save data before the in-memory setting changes, so the
            // restart that follows can read it back.
            data.SetValue("Language", targetLanguage.ToString());                        
            FensaRo.Utils.SaveLoad.Save(data);
            GameSettings.Instance.Language = targetLanguage;
        }

        public void OnEnglishClicked()
        {
            // Picking the language already in use returns early, so no confirmation or restart
            // happens.
            if(GameSettings.Instance.Language == LanguageSetting.ENGLISH)
                return;

            // The first callback saves, closes the screen and restarts, in that order. The second
            // does nothing, so the dialog just goes away and the setting is untouched. If
            // SaveLanguage finds no save data, it shows its error and returns, but the first
            // callback still closes the screen and restarts.
            UIMessageView.Show(LOC.TXT("__CHANGELANGUAGE_T"),
                               string.Format(LOC.TXT("__CHANGELANGUAGE_C")),
                               UIMessageView.IconType.Info,
                               false,
                               new List<UnityAction>{() => { SaveLanguage(LanguageSetting.ENGLISH); gameObject.SetActive(false); GameFlow.RestartGame(); }, () => { }});
        }

        public void OnChineseSimplifiedClicked()
        {
            if(GameSettings.Instance.Language == LanguageSetting.CHINESE)
                return;

            UIMessageView.Show(LOC.TXT("__CHANGELANGUAGE_T"),
                               string.Format(LOC.TXT("__CHANGELANGUAGE_C")),
                               UIMessageView.IconType.Info,
                               false,
                               new List<UnityAction>{() => { SaveLanguage(LanguageSetting.CHINESE); gameObject.SetActive(false); GameFlow.RestartGame(); }, () => { }});
        }

        public void OnChineseTraditionalClicked()
        {
            // Only the in-memory setting changes here. Nothing is saved and no restart follows, so
            // the texts localized in Start keep their current strings.
            GameSettings.Instance.Language = LanguageSetting.CHINESE;
            // The name is a literal rather than a LOC lookup, so it reads the same whatever
            // language is active.
            m_LanguageText.text = "繁體中文";
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Unlike the English and Simplified Chinese handlers, this one and the rest below do not
        /// compare against the current language first. Choosing the active language still rewrites
        /// the setting and the label and closes the screen.
        /// </summary>
        public void OnKoreanClicked()
        {
            GameSettings.Instance.Language = LanguageSetting.KOREAN;
            m_LanguageText.text = "한국말";
            gameObject.SetActive(false);
        }

        public void OnJapaneseClicked()
        {
            GameSettings.Instance.Language = LanguageSetting.JAPANESE;
            m_LanguageText.text = "日本語";
            gameObject.SetActive(false);
        }

        public void OnFrenchClicked()
        {
            GameSettings.Instance.Language = LanguageSetting.FRENCH;
            m_LanguageText.text = "Français";
            gameObject.SetActive(false);
        }

        public void OnGermanClicked()
        {
            GameSettings.Instance.Language = LanguageSetting.GERMAN;
            m_LanguageText.text = "Deutsch";
            gameObject.SetActive(false);
        }

        public void OnSpanishClicked()
        {
            GameSettings.Instance.Language = LanguageSetting.SPANISH;
            m_LanguageText.text = "Español";
            gameObject.SetActive(false);
        }

        public void OnItalianClicked()
        {
            GameSettings.Instance.Language = LanguageSetting.ITALIAN;
            m_LanguageText.text = "Italiano";
            gameObject.SetActive(false);
        }

        public void OnDutchClicked()
        {
            GameSettings.Instance.Language = LanguageSetting.DUTCH;
            m_LanguageText.text = "Nederlands";
            gameObject.SetActive(false);
        }

        public void OnNorwegianClicked()
        {
            GameSettings.Instance.Language = LanguageSetting.NORWEGIAN;
            m_LanguageText.text = "Norsk";
            gameObject.SetActive(false);
        }

        public void OnPortugueseClicked()
        {
            GameSettings.Instance.Language = LanguageSetting.PORTUGUESE;
            m_LanguageText.text = "Português";
            gameObject.SetActive(false);
        }
    }
}
