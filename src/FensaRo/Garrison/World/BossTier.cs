/*
 * One tier card in the boss view. InitTierCard compares its tier with the tier BossViewUI derives
 * from the current boss level, marks it completed, current or locked, and sets the checkmark,
 * chest sprite, lock icon, label style and completed-bosses count from that. Pressing the card
 * asks the parent view to load that tier's level rewards and plays the button sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    using Common;
    using Manager;
    using static Utils.MySqlSerialization;

    public class BossTier : MonoBehaviour
    {
        [Header("UI Elements")]
        public Text TierLevel;
        public Text CompletedBosses;
        public Image ChestIcon;
        public Image LockIcon;
        public Image CheckmarkIcon;
        [Header("Art Assets")]
        public ChestImageObject ChestAssets;

        private int _tierLevel;
        private BossViewUI _ParentView;

        public Color markColor;
        public Color commonColor;

        public void InitTierCard(BossViewUI parent, int tierLevel, int currentBossLevel)
        {
            _ParentView = parent;
            _tierLevel = tierLevel;

            TierLevel.text = LOC.TXT("__TIER") + " " + tierLevel.ToString();

            // Exactly one of the three flags below is true. Example: a derived tier of 3 makes
            // tiers 1 and 2 completed, tier 3 current and tier 4 onward locked.
            int currentTier = BossViewUI.FindTierLevelFromCurrentBossLevel(currentBossLevel);
            bool isCompleted = (_tierLevel < currentTier);
            bool isLocked = (_tierLevel > currentTier);
            bool isCurrent = (_tierLevel == currentTier);

            // The checkmark marks completed tiers.
            CheckmarkIcon.gameObject.SetActive(isCompleted);

            // Chest size comes from the tier; only completed tiers show the completed variant of
            // the chest.
            ChestIcon.sprite = ChestAssets.GetChestSpriteFromSize(BossViewUI.GetChestSizeFromTier(tierLevel), isCompleted);

            LockIcon.gameObject.SetActive(isLocked);
            // Only the current tier gets the mark color and bold text; completed and locked tiers
            // share the common style.
            if (!isCurrent)
            {
                TierLevel.color = commonColor;
                TierLevel.fontStyle = FontStyle.Normal;
            }
            else
            {
                TierLevel.color = markColor;
                TierLevel.fontStyle = FontStyle.Bold;
            }
            // The current tier shows its progress; completed tiers show a full count and locked
            // tiers an empty one.
            if (isCurrent)
            {
                CompletedBosses.text = string.Format("{0}/{1}", BossViewUI.FindCompletedLevelsFromCurrentLevel(currentBossLevel), BossViewUI.TOTAL_LEVELS_PER_TIER);
            }
            else
            {
                CompletedBosses.text = string.Format("{0}/{1}", isCompleted ? BossViewUI.TOTAL_LEVELS_PER_TIER : 0, BossViewUI.TOTAL_LEVELS_PER_TIER);
            }
        }

        /// <summary>
        /// Only the tier number is passed back; the parent view builds that tier's reward levels.
        /// </summary>
        public void OnTierCardPressed()
        {
            _ParentView.LoadTierLevelRewards(_tierLevel);
            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
        }
    }
}
