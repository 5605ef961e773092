/*
 * Swaps a button's image between two assigned sprites to show whether a tab is active.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.World
{
    public class TavernTagButton : MonoBehaviour
    {
        public Sprite activatedSprite;
        public Sprite inactivedSprite;
        private Button _MyButton;

        void Awake()
        {
            Nullcheck();
        }
        private void Nullcheck()
        {
            // Awake throws if either sprite is missing, so a misconfigured tab fails as soon as it
            // loads.
            if (activatedSprite == null || inactivedSprite == null)
            {
                throw new UnityException(name + " is not initiated correctly!");
            }

        }
        public void ToggleButton(bool isActivated)
        {
            // The Button is looked up on every toggle; if none is found, this throws.
            _MyButton = GetComponent<Button>();
            if (!_MyButton)
            {
                throw new UnityException(name + " does not have a button!");
            }

            _MyButton.image.sprite = isActivated ? activatedSprite : inactivedSprite;
        }

    }
}
