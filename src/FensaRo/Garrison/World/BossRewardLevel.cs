/*
 * A level marker in a boss tier's reward track. InitRewardLevelCard sets the label, a chest sprite
 * sized by BossViewUI from the level with a completed or open variant, the current-level marker
 * and text style, the lock icon and the info popup trigger, then keeps the level, chest flag and
 * parent view for later calls. SetLevelCurrent and SetLevelCompleted restyle the card after init.
 * Pressing and releasing show and hide the parent's reward popup, rebuilding its contents only
 * when another level was shown last.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    using Common;
    using Manager;

    public class BossRewardLevel : MonoBehaviour
    {
        //Main View Elements
        [Header("UI Elements")]
        public Image ChestIcon;
        public Image CheckmarkIcon;
        public Image CurrentIcon;
        public Image LockIcon;
        public Text RewardLevel;
        public Image LevelBG;
        public Image RewardFrame;
        public GameObject BossInfoPopupTrigger;

        public Color markColor;
        public Color commonColor;

        [Header("Sprite Resources")]
        public Sprite CompletedLevelBg;
        public Sprite CurrentLevelBg;
        public Sprite[] RewardFrameSprites;
        public ChestImageObject ChestAssets;

        /// <summary>
        /// Comes from init and is set true by SetLevelCompleted; nothing here sets it back to
        /// false.
        /// </summary>
        [field: HideInInspector] public bool isCompleted { get; private set; }

        private int _level;
        private bool _hasChest;
        private BossViewUI _ParentView;

        //Initiate level
        public void InitRewardLevelCard(int level, bool hasChest, bool isCompleted, bool isLocked, int currentLevel, BossViewUI parentView)
        {
            RewardLevel.text = LOC.TXT("__ACH_C_LEVEL_PRE") + level.ToString();

            // The chest sprite is chosen only when the level has a chest; otherwise the icon is
            // just hidden.
            if (hasChest)
            {
                SetChestImageFromLevel(level, isCompleted);
            }
            ChestIcon.gameObject.SetActive(hasChest);

            CheckmarkIcon.gameObject.SetActive(false);
            CurrentIcon.gameObject.SetActive(level == currentLevel);

            // Levels other than the current one get the common color and normal weight; LevelBG is
            // left untouched at init.
            if (level == currentLevel)
            {
                SetLevelCurrent();
            }
            else
            {
                RewardLevel.color = commonColor;
                RewardLevel.fontStyle = FontStyle.Normal;
            }
            LockIcon.gameObject.SetActive(isLocked);
            // The info popup trigger is active only for levels that have a chest and are not yet
            // completed.
            BossInfoPopupTrigger.SetActive(hasChest && !isCompleted);

            this.isCompleted = isCompleted;
            _level = level;
            _hasChest = hasChest;
            _ParentView = parentView;
        }

        /// <summary>
        /// BossViewUI maps the level to a chest size; isCompleted picks that size's completed or
        /// open sprite.
        /// </summary>
        private void SetChestImageFromLevel(int level, bool isCompleted)
        {
            RewardChestSize chestSize = BossViewUI.GetChestSizeFromLevel(level);
            ChestIcon.sprite = ChestAssets.GetChestSpriteFromSize(chestSize, isCompleted);
        }

        //Make this the level that will be played next
        public void SetLevelCurrent()
        {
            CurrentIcon.gameObject.SetActive(true);
            RewardLevel.color = markColor;
            RewardLevel.fontStyle = FontStyle.Bold;
        }

        //Make this prior level closed
        public void SetLevelCompleted()
        {
            isCompleted = true;
            CurrentIcon.gameObject.SetActive(false);
            if (_hasChest)
            {
                SetChestImageFromLevel(_level, true);
            }
            LevelBG.sprite = CompletedLevelBg;
            RewardLevel.color = commonColor;
            RewardLevel.fontStyle = FontStyle.Normal;
        }

        public void OnRewardLevelButtonPressed()
        {
            //Update popup if changed level
            if (_ParentView.CurrentRewardPopupLevel != _level)
            {
                _ParentView.UpdatePopup(_level);
            }
            //Show popup
            _ParentView.ToggleRewardPopup(true);
        }

        /// <summary>
        /// Pairs with the press handler: the popup is visible only while the button is held.
        /// </summary>
        public void OnRewardLevelButtonReleased()
        {
            //Hide popup
            _ParentView.ToggleRewardPopup(false);
        }
    }
}
