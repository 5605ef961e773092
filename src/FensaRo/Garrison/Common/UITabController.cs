/*
 * Tab header that localizes its title on Awake and shows the selected or unselected state through
 * sprite and colour.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.Common
{
    public class UITabController : MonoBehaviour
    {
        [Header("UI Elements")]
        public Text TabTitleText;
        public Button TabButton;

        [Header("Art Assets")]
        public Color TitleSelectedColor;
        public Color TitleUnselectedColor;

        void Awake()
        {
            // Localization key is "__" followed by the Text object's name.
            TabTitleText.text = LOC.TXT("__" + TabTitleText.name);
        }

        /// <summary>
        /// The pressed sprite marks the selected tab and the disabled sprite marks the others.
        /// </summary>
        public void ToggleTabSelected(bool selected)
        {
            if (selected)
            {
                TabButton.image.sprite = TabButton.spriteState.pressedSprite;
                TabTitleText.color = TitleSelectedColor;

                return;
            }

            TabButton.image.sprite = TabButton.spriteState.disabledSprite;
            TabTitleText.color = TitleUnselectedColor;
        }
    }
}
