/*
 * Builds and maintains a scrollable list of level reward cards, one per level achievement that the
 * reward manager returns. InitProgressionView must run first: it clears the content, creates one
 * card per level in ascending order and stores them, which is what Initialized reports.
 * FocusOnCurrentLevel then scrolls the list towards the player's level once layout has run.
 * UpdateCurrentProgressCardStatuses re-reads reward statuses and marks reached levels as
 * collected, relying on the list's ascending level order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.World
{
    public class ProgressionViewUI : MonoBehaviour
    {
        [Header("Prefabs")]
        public SingleProgressCard ProgressCardPrefab;

        [Header("UI Elements")]
        public Transform ProgressCardContent;
        public ScrollRect ProgressCardScrollRect;

        [Header("Art Assets")] public Material UIGrayscale;

        /// <summary>
        /// Null until InitProgressionView runs; cards are stored in creation order, so index i
        /// holds level i + 1.
        /// </summary>
        private List<SingleProgressCard> _allProgressCards;

        public bool Initialized => _allProgressCards != null;

        public void InitProgressionView()
        {
            List<RewardData> allAchievementRewards = GarrisonSingleton<RewardManager>.Instance.GetAchievementsByType(AchievementType.LEVEL);
            int totalLevels = allAchievementRewards.Count;

            _allProgressCards = new List<SingleProgressCard>();

            // Destroy is deferred by Unity, so old cards stay in the hierarchy until the end of
            // the frame while the new ones are added.
            foreach (Transform child in ProgressCardContent)
                Destroy(child.gameObject);

            int playerLevel = GarrisonSingleton<PlayerXpManager>.Instance.GetCurrentLevel();

            for (int level = 1; level <= totalLevels; level++)
            {
                SingleProgressCard curProgCard = Instantiate(ProgressCardPrefab, ProgressCardContent, false);
                // The reward list is read by position, so the card for level N gets the (N-1)th
                // LEVEL achievement.
                RewardData relatedReward = allAchievementRewards[level - 1];
                curProgCard.InitProgressCard(level, relatedReward, this);
                _allProgressCards.Add(curProgCard);
            }
        }

        public void FocusOnCurrentLevel()
        {
            int playerLevel = GarrisonSingleton<PlayerXpManager>.Instance.GetCurrentLevel();

            StartCoroutine(this.FocusOnLevel(playerLevel));
        }

        private IEnumerator FocusOnLevel(int playerLevel)
        {
            // Waiting until the end of the frame lets the layout place the new cards, so their
            // positions are valid.
            yield return new WaitForEndOfFrame();

            if (playerLevel > 2)
            {
                // Targets the card two levels below the player's level, so those earlier cards
                // stay in view. For example, level 5 gives index 2, which is the card for level 3.
                // Levels 1 and 2 leave the scroll unchanged.
                int levelIndex = playerLevel - 1 - 2;

                RectTransform scrollContent = this.ProgressCardContent.gameObject.GetComponent<RectTransform>();
                RectTransform playerUnit = _allProgressCards[levelIndex].gameObject.GetComponent<RectTransform>();
                // Both positions are converted into the scroll rect's local space, so their
                // difference is the offset between the content origin and the target card.
                Vector2 diff = (Vector2)ProgressCardScrollRect.transform.InverseTransformPoint(scrollContent.position) - (Vector2)ProgressCardScrollRect.transform.InverseTransformPoint(playerUnit.position);

                // Only the horizontal offset is applied, and the vertical position is reset to 0.
                scrollContent.anchoredPosition = new Vector2(diff.x, 0f);
            }
        }

        public void UpdateCurrentProgressCardStatuses()
        {
            int lvl = GarrisonSingleton<PlayerXpManager>.Instance.GetCurrentLevel();
            List<RewardData> allAchievementRewards = GarrisonSingleton<RewardManager>.Instance.GetAchievementsByType(AchievementType.LEVEL);

            //iterate through all progress cards
            for (int i = 0; i < _allProgressCards.Count; i++)
            {
                SingleProgressCard curProgCard = _allProgressCards[i];

                //only check status of cards with a level <= player's level
                if (curProgCard.myLevel > lvl)
                    break;

                //first, check if the card's own reward data is collected
                if (curProgCard.myRewardData.status == RewardStatus.FINISHED)
                {
                    curProgCard.SetProgressCardToCollected();
                    continue;
                }

                //otherwise, check the current reward data from the reward manager
                RewardData curReward = allAchievementRewards[curProgCard.myLevel - 1];
                if (curReward.status == RewardStatus.FINISHED)
                {
                    curProgCard.SetProgressCardToCollected();
                    continue;
                }
            }
        }
    }
}
