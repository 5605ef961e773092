/*
 * Applies the server's reply to a timed action, chosen by its numeric TimedID. Ids 2 and 3 share
 * one path. It plays the chest sound for that id, turns each reward entry into inventory changes
 * and display items, and hands the finished reward to the world manager. Only then is the reward
 * view told which id finished collecting. Id 4 does nothing, id 1 and unknown ids only log a
 * warning, and a nonzero return code logs an error.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Data.Runes;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    class OnTimedActionHandler
    {
        public static void HandleEvent(FensaRo.Garrison.LanvoFen.NMOperation.TimedAction evt)
        {

            if (evt.ReturnCode == 0)
            {
                switch (evt.Response.TimedID)
                {
                    case 1:
                        UnityEngine.Debug.LogWarningFormat("<color=maroon>RESPONSE: </color>TODO: unhandled TimedAction {0}", evt.Response.TimedID);
                        break;
                    case 2:
                    case 3:
                        // The sound call receives the TimedID itself, so ids 2 and 3 can choose
                        // different sounds.
                        UnitySingleton<SoundManager>.Instance.PlayChestOpenSound(evt.Response.TimedID);

                        RewardData rewardData = new RewardData();
                        List<ItemData> itemList = new List<ItemData>();

                        // Each pair's Key is an item id. The Value's shape depends on the item
                        // type: a byte-keyed dictionary for runes and an int for virtual currency.
                        // Entries of any other type are neither stored nor shown.
                        List<KeyValuePair<int, object>> resultList = evt.Response.GetRewards();
                        for (int i = 0; i < resultList.Count; ++i)
                        {
                            ItemInfo itemInfo = GarrisonSingleton<ItemManager>.Instance.GetItemById(resultList[i].Key);

                            if (itemInfo.itemType == ItemType.Runes)
                            {
                                RawRunesContainer rrc = new RawRunesContainer((Dictionary<byte, object>)resultList[i].Value);
                                // Raw runes go into the inventory here, before the reward is
                                // shown. The display entry takes its quantity and rarity from the
                                // container, not from the item info.
                                GarrisonSingleton<InventoryManager>.Instance.AddRawRune(rrc);

                                itemList.Add(new RawruneData()
                                {
                                    info = itemInfo,
                                    quantity = rrc.Count,
                                    rarity = rrc.Rarity
                                });
                            }

                            if (itemInfo.itemType == ItemType.VirtualCurrency)
                            {
                                // Currency entries are only added to the display list; this loop
                                // changes no currency total.
                                itemList.Add(
                                    new ItemData()
                                    {
                                        info = itemInfo,
                                        quantity = (int)resultList[i].Value
                                    });
                            }
                        }
                        rewardData.info = new RewardInfo() { rewards = itemList, rewardGroupType = RewardGroupType.SAVELOAD };
                        // The reward (a chest's, SAVELOAD: built now, shown when the box's open
                        // animation ends) is made before the reward view is told which chest
                        // finished collecting.
                        WorldManager.Instance.OnRewardBoxClaimSucc(rewardData, true);
                        WorldManager.Instance._UI._RewardView.FinishCollectingReward(evt.Response.TimedID);
                        break;
                    // Id 4 is accepted and deliberately left without any action or log.
                    case 4:
                        break;
                    default:
                        UnityEngine.Debug.LogWarningFormat("<color=maroon>RESPONSE: </color>TODO: unhandled TimedAction {0}", evt.Response.TimedID);
                        break;
                }
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed TimedAction: {0}", evt.ReturnCode);
            }

        }
    }
}
