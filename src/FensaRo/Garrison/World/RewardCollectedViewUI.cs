/*
 * Shows a panel of collected rewards. CreateReward takes a given RewardInfo or builds a random one
 * (one currency, one troop, one rune), stores optional follow-up actions, and calls
 * LoadUIFromReward. LoadUIFromReward opens the panel, chooses a title from tutorial state or the
 * current stage, merges non-rune entries that share an item id, and spawns cards under
 * RewardParent. XP is granted directly instead of getting a card, and runes are grouped into one
 * card per rarity. OnEnable and OnDisable lock or unlock camera control and hide or restore the
 * world view. The stored actions run only when InvokeAllActions is called.
 */
using System;
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data.Runes;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class RewardCollectedViewUI : ScreenElement
    {
        [Header("UI Fields")]
        public Text[] AllLocalizationTextField;
        public Transform RewardParent; // where the rewards should be parented to?
        public Text RewardTitle;

        [Header("Prefab References")]
        public SingleRewardCard SingleRewardCardPrefab;
        
        private RewardInfo _MyRewardInfo;

        /// <summary>
        /// Replaced on every CreateReward call, and may become null when no actions are passed, so
        /// InvokeAllActions guards against null.
        /// </summary>
        private List<UnityAction> _AfterCollectionActions = new List<UnityAction>();

        void Start()
        {
            LocalizeAllTexts();
        }

        void OnEnable()
        {
            CameraController.Instance.ControlEnabled = false;
            WorldManager.Instance._UI._WorldView.gameObject.SetActive(false);
        }

        void OnDisable()
        {
            CameraController.Instance.ControlEnabled = true;

            // The world view is restored only in the MAIN stage and only when the store view is
            // not showing, so closing this panel over the store leaves the world view hidden.
            if (WorldManager.Instance.CurrentGarrison == WorldStage.MAIN && !WorldManager.Instance._UI._StoreView.gameObject.activeInHierarchy)
            {
                WorldManager.Instance._UI._WorldView.gameObject.SetActive(true);
            }
        }

        void LocalizeAllTexts()
        {
            foreach (Text t in AllLocalizationTextField)
            {
                // The lookup key is "__" plus the GameObject name, e.g. a Text object named "OK"
                // reads the key "__OK".
                t.text = LOC.TXT("__" + t.name);
            }
        }

        /// <summary>
        /// Both arguments are optional: a null info produces a random reward. The panel is filled
        /// right away, so the rewards must be valid before this call.
        /// </summary>
        public void CreateReward(RewardInfo info = null, List<UnityAction> afterCollectionActions = null)
        {
            if (info == null)
            {
                _MyRewardInfo = GenerateRandomReward();
            }
            else
            {
                _MyRewardInfo = info;
            }
            
            // Overwrites any actions stored by an earlier call, even when the new value is null.
            _AfterCollectionActions = afterCollectionActions;

            LoadUIFromReward();
        }

        /// <summary>
        /// Each item lookup must return at least one entry. If any of the three lists is empty, the
        /// method logs an error and returns null instead of a partial reward.
        /// </summary>
        RewardInfo GenerateRandomReward()
        {
            RewardInfo reward = new RewardInfo();

            List<ItemInfo> currencies = GarrisonSingleton<ItemManager>.Instance.GetItemsByType(ItemType.CURRENCY);
            List<ItemInfo> troops = GarrisonSingleton<ItemManager>.Instance.GetItemsByType(ItemType.TROOP);
            List<ItemInfo> runes = GarrisonSingleton<ItemManager>.Instance.GetItemsByType(ItemType.RUNE);

            if (currencies.Count == 0 || troops.Count == 0 || runes.Count == 0)
            {
                Debug.LogError("Random reward failed!");
                return null;
            }

            // The int overload of Range excludes its upper bound, so this yields 50 to 999.
            int currencyQuantity = UnityEngine.Random.Range(50, 1000);

            // Subtracting the remainder rounds down to a multiple of 50, e.g. 737 - 37 = 700. The
            // result therefore ranges from 50 to 950.
            ItemData firstReward = new ItemData
            {
                quantity = currencyQuantity - currencyQuantity % 50,
                info = currencies[UnityEngine.Random.Range(0, currencies.Count)]
            };

            ItemData secondReward = new ItemData
            {
                quantity = 1,
                info = troops[UnityEngine.Random.Range(0, troops.Count)]
            };

            ItemData thirdReward = new ItemData
            {
                quantity = 1,
                info = runes[UnityEngine.Random.Range(0, runes.Count)]
            };

            reward.rewards = new List<ItemData>
            {
                firstReward, secondReward,thirdReward
            };

            return reward;
        }

        private void LoadUIFromReward()
        {
            this.gameObject.SetActive(true);
            WorldManager.Instance._UI._WorldView.gameObject.SetActive(false);

            // Removes the cards of a previous reward from RewardParent before new ones are added.
            DestroyChildren(RewardParent);

            // make sure reward data has rewardtype here
            RewardData myRewardData = null;
            // Random rewards never set element, so the lookup is skipped, myRewardData stays null,
            // and the tutorial title cannot be chosen.
            if (_MyRewardInfo.element != null)
            {
                myRewardData = GarrisonSingleton<RewardManager>.Instance.GetRewardById(_MyRewardInfo.element.rewardid);
            }

            if (_MyRewardInfo.rewardType == RewardType.OneTimeReward && myRewardData != null
                && myRewardData.info.element.name.Contains("TUTORIALREWARDS"))
            {
                RewardTitle.text = LOC.TXT("__TUTORIALCOMPLETIONREWARDS");
            }
            else if (WorldManager.Instance.CurrentGarrison == WorldStage.BOSS)
            {
                // The title shows the boss data level minus one, e.g. a stored lvl of 4 shows 3.
                int bossReward = GarrisonSingleton<BossManager>.Instance.MyData.lvl - 1;
                RewardTitle.text = string.Format(LOC.TXT("__COLOSSUSLEVELXREWARDS"), bossReward);
                Debug.Log("Show Rewards for BossLvl " + bossReward);
            }
            else if (WorldManager.Instance.CurrentGarrison == WorldStage.STORE)
            {
                RewardTitle.text = LOC.TXT("__YOURECEIVED");
            }
            else
            {
                RewardTitle.text = LOC.TXT("__REWARDS");
            }

            Dictionary<int, RawruneData> runesData = new Dictionary<int, RawruneData>();

            List<ItemData> singleResources = new List<ItemData>();
            // Non-rune entries with the same item id collapse into the first one, e.g. 100 and 200
            // of one currency become one entry of 300. The sum is written into that first ItemData
            // object, which belongs to the caller's list.
            foreach (ItemData rewardData in _MyRewardInfo.rewards)
            {
                if (rewardData.info.itemType == ItemType.RUNE)
                {
                    // can't overlap runes until server supports passing rarity
                    singleResources.Add(rewardData);
                }
                else
                {
                    ItemData existingData = singleResources.Find(x => x.info.element.itemid == rewardData.info.element.itemid);

                    if (existingData != null)
                    {
                        existingData.quantity += rewardData.quantity;
                    }
                    else
                    {
                        singleResources.Add(rewardData);
                    }
                }
            }

            // collect rewards: create prefab
            foreach (ItemData collectData in singleResources)
            {
                switch (collectData.info.itemType)
                {
                    case ItemType.CURRENCY:
                        SingleRewardCard currObj;
                        CurrencyType curr = GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(collectData.info.element.itemid);

                        // XP gets no card and is added to the profile during loading, so each call
                        // to this method grants it again.
                        if (curr == CurrencyType.XP)
                        {
                            GarrisonSingleton<ProfileManager>.Instance.GainXP(collectData.quantity);
                            continue;
                        }

                        currObj = Instantiate(SingleRewardCardPrefab);
                        currObj.InitCurrencyCard(collectData);
                        currObj.transform.SetParent(RewardParent, false);
                        break;
                    case ItemType.TROOP:
                        currObj = Instantiate(SingleRewardCardPrefab);
                        currObj.InitTroopCard(collectData);
                        currObj.transform.SetParent(RewardParent, false);
                        break;
                    case ItemType.RUNE:
                        // The cast needs every rune entry to be a RawruneData instance; any other
                        // ItemData throws here.
                        RawruneData newCollectData = (RawruneData)collectData;
                        int rarity = (int)newCollectData.rarity;

                        if (runesData.ContainsKey(rarity))
                        {
                            // As with other items, the first rune object of each rarity receives
                            // the added quantity.
                            runesData[rarity].quantity += newCollectData.quantity;
                        }
                        else
                        {
                            runesData.Add(rarity, newCollectData);
                        }
                        break;
                    default:
                        Debug.LogError("Unspecified Reward Type! ItemType: " + collectData.info.itemType);
                        break;
                }
            }

            if (runesData.Count > 0)
            {
                // Cards are created from rarity 5 down to 1, so higher rarities appear first. A
                // rarity outside 1–5 is collected but never shown.
                for (int i = 5; i > 0; i--)
                {
                    if (!runesData.ContainsKey(i))
                    {
                        continue;
                    }

                    RawruneData _currRune = runesData[i];
                    SingleRewardCard runeObj = Instantiate(SingleRewardCardPrefab);
                    runeObj.InitRuneCard(_currRune);
                    runeObj.transform.SetParent(RewardParent, false);
                }
            }
        }

        public void InvokeAllActions()
        {
            if (_AfterCollectionActions == null)
            {
                return;
            }

            // Actions run in list order. An exception in one stops the ones after it.
            foreach (UnityAction a in _AfterCollectionActions)
            {
                a.Invoke();
            }
        }

        // Called when the OK button on the UI is clicked
        public void OnOKButtonPressed()
        {
            // This handler only plays the confirm sound.
            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
        }
    }
}
