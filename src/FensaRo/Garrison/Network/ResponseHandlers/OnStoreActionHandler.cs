/*
 * Handles the server's reply to a store purchase. It unblocks the screen, and on success it
 * refreshes the banner, looks up the bought store entry and acts on the type of that entry's first
 * item. Troop and skill purchases unlock or upgrade in the inventory and notify the tavern views.
 * Virtual-currency and lock-box purchases send monetization analytics events, and energy is also
 * passed to the timed-reward manager. Currency purchases end in a reward view, other types except
 * lock boxes end in an info message, and lock boxes open no popup here. A failed return code shows
 * a generic error message and logs the code.
 */
using System.Collections.Generic;
using UnityEngine.Networking;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Data;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnStoreActionHandler
    {
        public static void HandleEvent(FensaRo.Garrison.LanvoFen.NMOperation.StoreAction evt)
        {
            // This runs before the return code is checked, so the screen is released on both
            // success and failure.
            UIMessageView.ToggleBlockScreen(false);

            if (evt.ReturnCode == 0)
            {
                // Update Banner
                WorldManager.Instance._UI._BannerView.UpdatePlayerInfo();

                int buyStoreId = evt.Response.StoreActionID;
                StoreItemInfo storeData = GarrisonSingleton<StoreItemManager>.Instance.GetStoreItemById(buyStoreId);
                // An unknown store id only logs a warning; nothing else changes, though the banner
                // has already been refreshed.
                if (storeData == null)
                {
                    UnityEngine.Debug.LogWarning("Store Item with storeid: " + buyStoreId + " not found in StoreItemManager (info_store.json)!");
                }
                else
                {
                    // Only items[0] decides the branch; any later items in the store entry are not
                    // looked at by this handler.
                    if (storeData.items[0].info.itemType == ItemType.Troops)
                    {
                        // unlock troop
                        UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_UPGRADE_ITEM);
                        GarrisonSingleton<InventoryManager>.Instance.UnlockTroop(storeData.items[0].info.element.itemid);
                        WorldManager.Instance._UI._TavernView.UnlockTroopResponse(storeData.items[0].info.element.name);
                    }
                    else if (storeData.items[0].info.itemType == ItemType.Skills)
                    {
                        // An owned skill is upgraded and a missing one is unlocked. Both paths
                        // play the same sound and pass the same item id to the skills view.
                        if (GarrisonSingleton<InventoryManager>.Instance.HasSkill(storeData.items[0].info.element.itemid))
                        {
                            // upgrade skill
                            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_UPGRADE_ITEM);
                            GarrisonSingleton<InventoryManager>.Instance.UpgradeTroopSkill(storeData.items[0].info.element.itemid);
                            WorldManager.Instance._UI._TavernView.m_skillsView.UpgradeSkillResponse(storeData.items[0].info.element.itemid);
                        }
                        else
                        {
                            // skill unlocked
                            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_UPGRADE_ITEM);
                            GarrisonSingleton<InventoryManager>.Instance.UnlockTroopSkill(storeData.items[0].info.element.itemid);
                            WorldManager.Instance._UI._TavernView.m_skillsView.UnlockSkillResponse(storeData.items[0].info.element.itemid);
                        }


                    }
                    else
                    {
                        // Filled only in the virtual-currency branch; later, the info message for
                        // non-currency, non-lock-box types receives it as it stands.
                        string succMsg = string.Empty;
                        if (storeData.items[0].info.itemType == ItemType.VirtualCurrency)
                        {
                            int itemId = storeData.items[0].info.element.itemid;
                            // An item that is both sold as virtual currency and typed as Runes
                            // sends this rune event in addition to the currency event below.
                            if (GarrisonSingleton<ItemManager>.Instance.GetItemTypeById(itemId) == ItemType.Runes)
                            {
                                // The last argument joins quantity and a suffix, for example
                                // quantity 5 gives "5rune"; the currency cases below follow the
                                // same pattern.
                                UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.item_acquired_soft, "Rune", storeData.element.storeid, storeData.items[0].quantity + "rune");
                            }

                            CurrencyType ct = GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(itemId);
                            // Currency types other than these four send no currency analytics
                            // event.
                            switch (ct)
                            {
                                case CurrencyType.Diamond:
                                    UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.item_acquired_premium, "Diamond", storeData.element.storeid, storeData.items[0].quantity + "diamond");
                                    break;
                                case CurrencyType.Gold:
                                    UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.item_acquired_soft, "Gold", storeData.element.storeid, storeData.items[0].quantity + "gold");
                                    break;
                                case CurrencyType.Energy:
                                    UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.item_acquired_soft, "Energy", storeData.element.storeid, storeData.items[0].quantity + "energy");
                                    break;
                                case CurrencyType.SoulStone:
                                    UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.item_acquired_soft, "Soulstone", storeData.element.storeid, storeData.items[0].quantity + "soulstone");
                                    break;
                            }

                            // NOTE: for energy, update timedreward info
                            if (ct == CurrencyType.Energy)
                            {
                                // The bought amount is passed negated; for example, buying 20
                                // energy calls ConsumeEnergy(-20).
                                GarrisonSingleton<TimedRewardManager>.Instance.ConsumeEnergy(- storeData.items[0].quantity);
                                // Outside the WORLD stage, the profile and banner are not touched
                                // here. Inside it, the profile's energy is copied from the
                                // timed-reward manager's EnergyCount so the two agree.
                                if(UnitySingleton<GameFlow>.Instance.CurrentStage == OverallStage.WORLD){
                                    GarrisonSingleton<ProfileManager>.Instance.SetCurrencyByType(CurrencyType.Energy, GarrisonSingleton<TimedRewardManager>.Instance.EnergyCount);
                                    WorldManager.Instance._UI._BannerView.UpdatePlayerInfo();
                                }                    
                            }

                            // result text
                            succMsg = string.Format(LOC.TXT("__BUYSUCCEED") + "{0}", LOC.TXT(LocalizedStrings.GetCurrencyLOC(ct)));
                        }
                        else if (storeData.items[0].info.itemType == ItemType.LockBox)
                        {
                            // For direct deals, the item's iteminfo must parse as an int
                            // loot-table id, otherwise int.Parse throws. The deal label is the
                            // loot table's lockboxid cast to DealType, or "NA" when no table is
                            // found.
                            if(storeData.element.storetype == (byte)StoreItemType.direct_deal)
                            {
                                string dealStr = "NA";
                                LootTableInfo lti = GarrisonSingleton<LootTableManager>.Instance.GetLootTableFromID(int.Parse(storeData.items[0].info.element.iteminfo));
                                if(lti != null)
                                {
                                    dealStr = ((DealType)lti.element.lockboxid).ToString();
                                }
                                UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.item_acquired_soft, "Deal", storeData.element.storeid, dealStr);
                            }else
                            {
                                // Lock boxes that are not direct deals are all reported under
                                // "Rune", using the localized store description as the detail.
                                UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.item_acquired_soft, "Rune", storeData.element.storeid, LOC.TXT(storeData.description));
                            }
                        }

                        // show content
                        if (storeData.items[0].info.itemType == ItemType.VirtualCurrency)
                        {
                            // show reward view
                            RewardInfo rewardInfo = StoreItemManager.ConvertStoreInfoToRewardInfo(storeData);

                            // Currency purchases show a reward view built from the store entry;
                            // its single confirm action is empty.
                            WorldManager.Instance._UI._RewardCollectedView.CreateReward(rewardInfo, new List<UnityEngine.Events.UnityAction>()
                            {
                                () => {
                                    // on confirm
                                }
                            });
                        }
                        else if (storeData.items[0].info.itemType != ItemType.LockBox)
                        {
                            UIMessageView.Show(LOC.TXT("__INFO"), succMsg, UIMessageView.IconType.Info, false, new List<UnityEngine.Events.UnityAction>()
                            {
                                () => {
                                    // do nothing
                                }
                            });
                        }
                    }
                }
            }
            else
            {
                // Any nonzero return code gets the same generic message; the actual code appears
                // only in the log below.
                UIMessageView.Show(LOC.TXT("__ERROR"), LOC.TXT("__UNEXPECTEDERROR"), UIMessageView.IconType.Error, false, new List<UnityEngine.Events.UnityAction>()
                        {
                            () => {
                                // do nothing
                            }
                        });
                UnityEngine.Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to do store action : {0}", evt.ReturnCode);
            }
        }
    }
}
