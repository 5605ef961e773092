/*
 * Fills the ranked-match summary panel each time it is enabled. It shows lifetime and weekly win
 * figures from the player profile, the current and next siege rank found from the rank token
 * count, and reward cards from the next rank's loot table. A separate page lists every siege rank
 * with its rewards; it is rebuilt only when the current rank changes, and
 * ToggleAllSiegeRankRewards shows or hides it. ShowReward turns a loot entry into a currency or
 * rune card, and ProceedToPreCombat hands over to the pre-combat panel.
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
    public class RankedMatchView : MonoBehaviour
    {
        public Text WinRateText;
        public Text WinsText;
        public Text LossesText;
        public Text HighestBadgesText;
        public Text HighestRankText;
        public Text TotalMatchPlayedText;
        public Text LongestStreakText;
        public Text CurrentWeekWinsText;
        public Text CurrentWinRateText;
        public Text CurrentWeekStreakText;
        public Text SiegeRankResetDayText;
        public Text NextSiegeRankNameText;
        public Text NextSiegeRankPointText;
        public Text CurrentSiegeRankText;
        public Text CurrentSiegePointText;
        public Image CurrentSiegeRankImage;
        public Button NextButton;

        public Transform NextSiegeRankRewardParent;
        public Transform AllSiegeRankRewardParent;
        public GameObject SiegeRewardPage;
        public GameObject SingleSiegeReward_Rune;
        public GameObject SingleSiegeReward_VirtualCurrency;
        public GameObject SingleSiegeRank;

        float _CheckTimer = 0;
        private const string _TIMEWINDOW_PREFIX = "__DUELTIME";
        /// <summary>
        /// The rank in effect when the full rank page was last built; OnEnable compares it by
        /// reference to decide whether to rebuild.
        /// </summary>
        RewardData _CurrentRankRewardData;

        List<TimeSpan[]> _TimeWindows = new List<TimeSpan[]>();

        void Start()
        {

        }

        void OnEnable()
        {
            // The full rank page starts hidden on every enable.
            SiegeRewardPage.SetActive(false);

            // A zero total shows 0% and avoids dividing by zero; e.g. 7 wins out of 12 matches is
            // 58.3, which rounds to 58%.
            WinRateText.text = ProfileManager.Instance.Info.data.rmtotal == 0 ? "0%" : Mathf.RoundToInt(ProfileManager.Instance.Info.data.rmtotalwin / (float)ProfileManager.Instance.Info.data.rmtotal * 100f).ToString() + "%";
            WinsText.text = ProfileManager.Instance.Info.data.rmtotalwin.ToString();
            // Losses are derived as total minus wins, not read from the profile.
            LossesText.text = (ProfileManager.Instance.Info.data.rmtotal - ProfileManager.Instance.Info.data.rmtotalwin).ToString();
            HighestBadgesText.text = ProfileManager.Instance.Info.data.rmweeklyhistory.ToString();

            // The highest rank is looked up from the stored weekly history count, which
            // HighestBadgesText also shows as a number.
            RewardData highestRank = RewardManager.Instance.GetSiegeRankFromToken(ProfileManager.Instance.Info.data.rmweeklyhistory);
            if (highestRank != null)
                HighestRankText.text = (LOC.TXT(highestRank.info.element.name));
            else
                HighestRankText.text = string.Empty;

            TotalMatchPlayedText.text = ProfileManager.Instance.Info.data.rmtotal.ToString();
            LongestStreakText.text = string.Empty;
            CurrentWinRateText.text = ProfileManager.Instance.Info.data.rmweeklytotal == 0 ? "0%" : Mathf.RoundToInt(ProfileManager.Instance.Info.data.rmweeklywin / (float)ProfileManager.Instance.Info.data.rmweeklytotal * 100f).ToString() + "%";
            CurrentWeekWinsText.text = ProfileManager.Instance.Info.data.rmweeklywin.ToString();
            CurrentWeekStreakText.text = string.Empty;

            // Both lookups use the current token count. The point text is shown even when no rank
            // matches it.
            RewardData currentSiegeRank = RewardManager.Instance.GetSiegeRankFromToken(ProfileManager.Instance.Info.data.rmtoken);
            RewardData currentSiegeNextRank = RewardManager.Instance.GetNextSiegeRankFromToken(ProfileManager.Instance.Info.data.rmtoken);
            if (currentSiegeRank != null)
            {
                CurrentSiegeRankText.text = LOC.TXT(currentSiegeRank.info.element.name);
                CurrentSiegePointText.text = ProfileManager.Instance.Info.data.rmtoken.ToString();
            }
            else
            {
                CurrentSiegeRankText.text = string.Empty;
                CurrentSiegePointText.text = ProfileManager.Instance.Info.data.rmtoken.ToString();
            }

            if (currentSiegeNextRank != null)
            {
                NextSiegeRankNameText.text = LOC.TXT(currentSiegeNextRank.info.element.name);
                NextSiegeRankPointText.text = currentSiegeNextRank.info.element.pvpweekly_rmtoken.ToString();
            }
            else
            {
                NextSiegeRankNameText.text = string.Empty;
                NextSiegeRankPointText.text = string.Empty;
            }

            // The next rank's b1 field is used as the ID of the loot table holding its rewards;
            // with no next rank, the reward list below is empty.
            LootTableInfo nextRankCargo = currentSiegeNextRank != null ? LootTableManager.Instance.GetLootTableFromID(currentSiegeNextRank.info.element.b1) : null;
            // DayOfWeek counts Sunday as 0. This gives 1 on Sunday, 7 on Monday and 2 on Saturday.
            SiegeRankResetDayText.text = (7 - (((int)DateTime.Today.DayOfWeek + 6) % 7)).ToString();
            List<LootSetInfo> rewardsInCargo = nextRankCargo != null ? LootTableManager.Instance.GetAllLootSetFromLootTable(nextRankCargo) : new List<LootSetInfo>();
            // Destroy takes effect at the end of the frame, so removing children here does not
            // disturb the loop, and the old cards disappear after the new ones are added.
            foreach (Transform child in NextSiegeRankRewardParent)
                Destroy(child.gameObject);

            foreach (LootSetInfo loot in rewardsInCargo)
            {
                ItemInfo itemInfo = ItemManager.Instance.GetItemById(loot.element.itemid);
                // The quantity is picked at random on every enable. The int overload of
                // UnityEngine.Random.Range excludes the max, so winmin 10 and winmax 20 show 10 to
                // 19, and equal bounds show winmin.
                ShowReward(itemInfo, UnityEngine.Random.Range(loot.element.winmin, loot.element.winmax));
            }

            // Rebuilds the full rank page when no rank matches, or when the rank object differs
            // from the one cached at the last build.
            if (currentSiegeRank == null || _CurrentRankRewardData != currentSiegeRank)
                UpdateSiegeRewards();

            _CurrentRankRewardData = currentSiegeRank;

            Debug.Log("Quick Match Token" + ProfileManager.Instance.Info.data.qmtoken);
            Debug.Log("Ranked Match Token" + ProfileManager.Instance.Info.data.rmtoken);
        }

        /// <summary>
        /// Creates a card only for currency and rune items, and any other item type produces
        /// nothing. Rune cards are shown with rarity 1.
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
                        currencyCardReward.transform.SetParent(NextSiegeRankRewardParent, false);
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
                        rewardCardRune.transform.SetParent(NextSiegeRankRewardParent, false);
                    }
                    break;
            }
        }

        public void ToggleAllSiegeRankRewards(bool isDisplayed)
        {
            SiegeRewardPage.SetActive(isDisplayed);
            if (isDisplayed)
                WorldManager.Instance._UI._PreCombatView.UpdateBackButton(2);
            else
                WorldManager.Instance._UI._PreCombatView.UpdateBackButton(0);
        }

        void UpdateSiegeRewards()
        {
            foreach (Transform child in AllSiegeRankRewardParent)
                Destroy(child.gameObject);

            List<LootTableInfo> rankLootTable = LootTableManager.Instance.GetSortedSiegeModeLootTables();
            List<RewardData> rankRewards = RewardManager.Instance.GetSortedAllSiegeRankRewards();
            // Pairs loot tables and rank rewards by position in their sorted lists, so both lists
            // must give the same ranks in the same order.
            for (int i = 0; i < rankLootTable.Count; i++)
            {
                GameObject rankObject = GameObject.Instantiate(this.SingleSiegeRank) as GameObject;
                SingleSiegeRank rankUI = rankObject.GetComponent<SingleSiegeRank>();
                if (rankUI)
                {
                    // Passing false marks every rank as not collected, so each row lists its
                    // rewards.
                    rankUI.Init(this, rankRewards[i], rankLootTable[i], false);

                    rankUI.transform.SetParent(AllSiegeRankRewardParent, false);
                }
            }
        }

        void Update()
        {
        }

        public void ProceedToPreCombat()
        {
            // Hides this view, then shows the pre-combat panel and resets the back button to mode
            // 0.
            this.gameObject.SetActive(false);
            WorldManager.Instance._UI._PreCombatView.PreCombatPanel.SetActive(true);
            WorldManager.Instance._UI._PreCombatView.UpdateBackButton(0);
        }

    }
}
