/*
 * Turns a reward dictionary keyed by item id into reward cards. Show sums currency amounts and
 * experience into the private fields, then PopulateMatchEndContent replaces the child cards with
 * one SingleMailReward per currency. It also grants the summed experience through ProfileManager.
 * Each Show starts from cleared totals, so the fields hold only the latest reward set.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Data.Runes;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class MailReward : MonoBehaviour
    {
        [Header("UI Elements")]
        [SerializeField]
        private SingleMailReward rewardCurrencyPrefab;
        [SerializeField]
        private Sprite goldSprite;
        [SerializeField]
        private Sprite diamondSprite;
        [SerializeField]
        private Sprite soulStoneSprite;
        [SerializeField]
        private Sprite energySprite;

        private int _RewardEXP;
        private List<RawRunesContainer> _RewardRawRunes = new List<RawRunesContainer>();
        private Dictionary<int, int> _RewardCurrency = new Dictionary<int, int>();

        private void Awake()
        {
            NullCheck();
        }

        /// <summary>
        /// Called from Awake, so a missing prefab reference throws before Show can instantiate it.
        /// </summary>
        void NullCheck()
        { 
            if(rewardCurrencyPrefab == null)
            {
                throw new UnityException(name + ": missing reference");
            }
        }

        /// <summary>
        /// Keys 1, 2 and 8 are currencies and key 100 is experience; other keys add nothing to the
        /// totals. For example, {1: 50, 100: 20} yields one diamond card showing 50 and 20
        /// experience. Every key that reaches the second switch, including the currency and
        /// experience keys, is also looked up in ItemManager to check its item type.
        /// </summary>
        public void Show(Dictionary<int, int> rewardData)
        { 
            //Setup Variables
            _RewardCurrency.Clear();
            _RewardEXP = 0;
            _RewardRawRunes.Clear();

            foreach (KeyValuePair<int, int> entry in rewardData)
            {
                switch (entry.Key)
                {
                    case 1: //Diamonds
                    case 2: //Gold
                    case 8: //SoulStones
                        {
                            // A zero or negative currency amount is skipped. Here continue moves
                            // to the next dictionary entry, so the ItemManager lookup below is not
                            // reached for that entry.
                            if (entry.Value <= 0)
                                continue;

                            if (_RewardCurrency.ContainsKey(entry.Key))
                                _RewardCurrency[entry.Key] += entry.Value;
                            else
                                _RewardCurrency.Add(entry.Key, entry.Value);
                            break;
                        }
                    case 100: //XP
                        {
                            // Experience is summed with no sign check, so a negative value lowers
                            // the total passed to GainXP.
                            _RewardEXP += entry.Value;
                            break;
                        }
                    default:
                        break;
                }

                //Other rewards
                ItemInfo itemData = ItemManager.Instance.GetItemById(entry.Key);
                switch (itemData.itemType)
                {
                    case ItemType.Runes:
                        {
                            Debug.LogError("Mail rune reward is not implemented!");
                            break;
                        }
                    default:
                        break;
                }
            }

            PopulateMatchEndContent();
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so the old cards are still children while
        /// the new ones are added. SetParent with false keeps each card's local layout values.
        /// Experience is granted every time the cards are built, even when the total is zero.
        /// </summary>
        void PopulateMatchEndContent()
        {
            //Destroy Rewards
            foreach (Transform child in transform)
                Destroy(child.gameObject);

            //Populate Currency UI
            foreach (KeyValuePair<int, int> entry in _RewardCurrency)
            {
                SingleMailReward reward = Instantiate(rewardCurrencyPrefab);
                if (reward)
                {
                    // Gold is the fallback sprite, used for key 2 and for any other key in the
                    // currency totals.
                    Sprite useSprite = goldSprite;
                    switch (entry.Key)
                    {
                        case 1:
                            useSprite = diamondSprite;
                            break;
                        case 8:
                            useSprite = soulStoneSprite;
                            break;
                        case 2:
                        default:
                            break;
                    }
                    reward.InitMailReward(entry.Value, useSprite);
                    reward.transform.SetParent(transform, false);
                }
            }

            //Process Rewards
            ProfileManager.Instance.GainXP(_RewardEXP);
        }
    }
}
