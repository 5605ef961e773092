/*
 * Shows one combat skill's button in one of three looks, chosen each time UpdateCD is called. A
 * skill that cannot be cast gets the blocked icon, a grayscale icon and a full mask. A skill that
 * is cooling down gets a grayscale icon, a shrinking mask and a whole-second countdown. A ready
 * skill gets a colored icon with no mask and no text. The highlight layer is switched off in the
 * first two looks and left as it was when the skill is ready.
 */
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat.UI
{
    public class SkillButton : MonoBehaviour
    {
        [SerializeField] 
        private Image CoolDownMaskImage;
        [SerializeField]
        private Image skillIcon;
        [SerializeField]
        private Button button;
        [SerializeField] 
        private GameObject HighlightLayer;
        [SerializeField] 
        private Material UIGrayscale;
        [SerializeField] 
        private Text skillCoolDownText;
        
        [SerializeField] 
        private Image CannotCastIcon;

        public Image frame;

        public ButtonPress buttonPress;
        
        public void UpdateCD(float remainTime, float coolDownPercentage, bool canCast)
        {

            // Blocking wins over any cooldown, so neither the remaining time nor the percentage is
            // used here.
            if (!canCast)
            {
                CannotCastIcon.gameObject.SetActive(true);
                skillIcon.material = UIGrayscale;
                ToggleHighlight(false);
                CoolDownMaskImage.fillAmount = 1.0f;
                skillCoolDownText.text = string.Empty;
            }
            else // can cast or cooling down
            {
                CannotCastIcon.gameObject.SetActive(false);
                if (remainTime > 0)
                {
                    skillIcon.material = UIGrayscale;
                    ToggleHighlight(false);
                    // The mask is the share still to wait; for example, 30% through the cooldown
                    // leaves 0.7 covered.
                    CoolDownMaskImage.fillAmount = 1.0f - coolDownPercentage;
                    // The countdown rounds up to whole seconds; for example, 2.3 seconds shows "3"
                    // and 0.4 shows "1".
                    skillCoolDownText.text = ((int) remainTime + 1).ToString();
                }
                else // ready to cast
                {
                    // Here the highlight is neither turned on nor off, so it stays in whatever
                    // state ToggleHighlight last set.
                    skillIcon.material = null;
                    CoolDownMaskImage.fillAmount = 0f;
                    skillCoolDownText.text = string.Empty;
                }
            }
        }

        public void ToggleHighlight(bool value)
        {
            HighlightLayer.SetActive(value);
        }

        /// <summary>
        /// Reports the layer's own active flag, not whether it is visible in the hierarchy.
        /// </summary>
        public bool IsHighlighted => HighlightLayer.activeSelf;
    }
}
