/*
 * Screen for choosing combat tutorial missions. It starts combat tutorial 1 as soon as it runs,
 * and forwards mission selection and skip clicks to WorldManager's tutorial manager.
 */
namespace FensaRo.Garrison.World
{
    using FensaRo.Garrison.Common;
    using FensaRo.Garrison.Manager;
    using UnityEngine;
    using UnityEngine.UI;

    public class TutorialSelectionViewUI : ScreenElement
    {
        public Text[] m_allLocalizationTextField;

        public Image Mission2Highlight;
        public Image Mission3Highlight;
        public Button Mission2Button;
        public Button Mission3Button;
        public Sprite ActiveSprite;
        public Sprite LockedSprite;
        public Text Mission2Finished;
        public Text Mission3Finished;
        public Text Mission2Start;
        public Text Mission3Start;
        public Sprite UnfinishedCastleSprite_1_2;
        public Sprite FinishedCastleSprite_1_2;
        public Sprite UnfinishedCastleSprite_3;
        public Sprite FinishedCastleSprite_3;
        public Image Mission2CastleImage;
        public Image Mission3CastleImage;
        public GameObject SkipTutorialButton;

        /// <summary>
        /// Unity calls this once, before the component's first update, so combat tutorial 1 starts
        /// without any click.
        /// </summary>
        void Start()
        {
            WorldManager.Instance.TutorialMgr.StartCombatTutorial(1);
        }

        /// <summary>
        /// The localization key is each Text object's name with "__" in front.
        /// </summary>
        void LocalizeAllTexts()
        {
            foreach (Text textFIeld in m_allLocalizationTextField)
            {
                textFIeld.text = LOC.TXT("__" + textFIeld.name);
            }
        }

        public void OnSkipClicked()
        {
            WorldManager.Instance.TutorialMgr.SkipAllCombatTutorial();
        }

        /// <summary>
        /// The index goes unchanged to StartCombatTutorial, the same call that Start makes with 1.
        /// </summary>
        public void SelectTutorial(int tutorialIndex)
        {
            WorldManager.Instance.TutorialMgr.StartCombatTutorial(tutorialIndex);
        }

        public void UpdateTutorialStatus()
        {
        }
    }
}
