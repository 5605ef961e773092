/*
 * Shows one row of the full siege rank page: the rank's name and token threshold, a background
 * that is opaque only for the player's current rank, and either the rank's reward cards or a
 * collected marker. RankedMatchView creates one row per rank and calls Init on each. Clicking a
 * row asks that view to close the page.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class SingleSiegeRank : MonoBehaviour
    {
        public Image BGImage;
        public Text CurrentSiegeRankText;
        public Text CurrentSiegePointText;
        public Image CurrentSiegeRankImage;
        public GameObject RankRewardCollectedGroup;
        public GameObject RankRewardGroup;
        public Transform RankRewardParent;

        public GameObject SingleSiegeReward_Rune;
        public GameObject SingleSiegeReward_VirtualCurrency;

        /// <summary>
        /// The view that created this row, kept for the click handler.
        /// </summary>
        RankedMatchView _RankedMatchView;

        public void Init(RankedMatchView parent, RewardData rankInfo, LootTableInfo lootTable, bool isCollected)
        {
            _RankedMatchView = parent;

            CurrentSiegeRankText.text = LOC.TXT(rankInfo.info.element.name);
            CurrentSiegePointText.text = rankInfo.info.element.pvpweekly_rmtoken.ToString();

            RewardData currentSiegeRank = RewardManager.Instance.GetSiegeRankFromToken(ProfileManager.Instance.Info.data.rmtoken);
            // The current rank is found from the player's token count and compared by rewardid,
            // not by reference; a row whose rewardid matches gets alpha 1, and every other row
            // gets 0.5.
            bool isCurrentRank = (currentSiegeRank != null && currentSiegeRank.info.element.rewardid == rankInfo.info.element.rewardid);
            BGImage.color = new Color(BGImage.color.r, BGImage.color.g, BGImage.color.b, isCurrentRank ? 1f : 0.5f);

            if (!isCollected)
            {
                // Reward cards are built only for ranks not yet collected, and items whose id
                // ItemManager does not resolve are skipped.
                List<LootSetInfo> rewardsInCargo = LootTableManager.Instance.GetAllLootSetFromLootTable(lootTable);
                foreach(LootSetInfo loot in rewardsInCargo)
                {
                    ItemInfo itemInfo = ItemManager.Instance.GetItemById(loot.element.itemid);
                    if (itemInfo == null)
                        continue;
                    // The shown quantity is random between the loot entry's bounds, with the max
                    // excluded by the int overload.
                    ShowReward(itemInfo, UnityEngine.Random.Range(loot.element.winmin, loot.element.winmax));
                }
            }

            // Exactly one of the two groups is active.
            RankRewardCollectedGroup.SetActive(isCollected);
            RankRewardGroup.SetActive(!isCollected);

            Button button = GetComponent<Button>();
            if(button)
            {
                // Each Init call adds another listener to the same button.
                button.onClick.AddListener(() =>
                {
                    _RankedMatchView.ToggleAllSiegeRankRewards(false);
                });
            }
        }

        /// <summary>
        /// Builds cards the same way as RankedMatchView.ShowReward but parents them under this row;
        /// only currency and rune items get a card, and runes get rarity 1.
        /// </summary>
        void ShowReward(ItemInfo item, int itemQuantity)
        {
            //Instantiate reward
            switch (item.itemType)
            {
                case ItemType.VirtualCurrency:
                    GameObject currencyCardReward = GameObject.Instantiate(SingleSiegeReward_VirtualCurrency) as GameObject;
                    SingleRewardVirtualCurrency rewardVirtualCurrency = currencyCardReward.GetComponent<SingleRewardVirtualCurrency>();
                    if (rewardVirtualCurrency)
                    {
                        ItemData itemData = new ItemData()
                        {
                            info = item,
                            quantity = itemQuantity
                        };
                        rewardVirtualCurrency.Init(itemData);
                        currencyCardReward.transform.SetParent(RankRewardParent, false);
                    }
                    break;
                case ItemType.RUNE:
                    GameObject runeCardReward = GameObject.Instantiate(SingleSiegeReward_Rune) as GameObject;
                    SingleRewardCardRune rewardCardRune = runeCardReward.GetComponent<SingleRewardCardRune>();
                    if (rewardCardRune)
                    {
                        RawruneData runeData = new RawruneData()
                        {
                            info = item,
                            quantity = itemQuantity,
                            rarity = 1
                        };
                        rewardCardRune.Init(runeData);
                        rewardCardRune.transform.SetParent(RankRewardParent, false);
                    }
                    break;
            }
        }
    }
}
