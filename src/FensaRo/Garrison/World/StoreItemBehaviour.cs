/*
 * Shows one store entry and runs its purchase flow. SetStoreItem stores the item and its art, then
 * UpdateFromStoreItem fills the visuals: it first calls SetSizeFromStoreItemInfo, which sets the
 * storeItemSize index used to pick sprites. After that it records the optional deal, which Update
 * checks every frame to enable the button, gray the art or show a countdown. Buy logs analytics
 * and calls VerifyCurrency, which either starts a cash payment through the SDK or checks the
 * player's balance. Only when the balance is enough does Buy show a confirmation dialog whose
 * first button calls BuyItem; BuyItem sends a StoreAction to the server and blocks input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.LanvoFen.NMOperation;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
	public class StoreItemBehaviour : MonoBehaviour
	{
		#region variables

		// Store Item Header
		[Header("Visual Components")]

		// References to visual elements of item in store
		public Image itemImage;

		/// <summary>
		/// Set to the localized store name of the entry; the deal loop below declares a local with
		/// the same name that hides this field inside that loop.
		/// </summary>
		public Text itemName;
		public Text itemQuantity;
		public Image itemBackground;

		// Costs
		public Text costQuantity;

		/// <summary>
		/// Hidden for cash-priced entries and while a deal is sold out or inactive, and shown again
		/// once the deal becomes available.
		/// </summary>
		public Image costIcon;

		[Header("Shop Banner Elements")]
		public GameObject GroupBanners;      // Parent object of all banners
		public GameObject BannerSaleParent;
		public GameObject BannerExtraAmountParent;
		public GameObject BannerExtraPercentParent;

		public Text ItemExtraAmount;
		public Text ItemExtraPercent;
		public Text textLimit;
		/// <summary>
		/// Shows the remaining deal time as a countdown, or is emptied when the deal is no longer
		/// available.
		/// </summary>
		public Text textTime;

		// data for item
		private StoreItemInfo storeItem;

		// Size of item in list
		private int storeItemSize;

		// Whether the item is purchased through the SDK
		private bool isSDKPurchaseItem;

		#endregion variables

		#region deals variables

		/// <summary>
		/// Height given to the quantity text on deal entries so it can hold one line per reward.
		/// </summary>
		private const float DEAL_TEXT_HEIGHT = 200f;
		private const int DEAL_DESC_FONT_SIZE = 0;
		private const int DEAL_DESC_FONT_MAX_SIZE = 56;
		private CurrencyImageObject _currencyImageAssets;

		/// <summary>
		/// Their material is swapped to UIGrayscale while a deal is unavailable, and set back to
		/// null when it is available.
		/// </summary>
		public Image[] ImagesToGrayOnLock;

		public Material UIGrayscale;
		/// <summary>
		/// Null for ordinary entries, and then Update does nothing.
		/// </summary>
		private StoreEvent deal;
		
		#endregion deals variables

		// External interface
		public void SetStoreItem(StoreItemInfo item, CurrencyImageObject currencyImageObject, StoreEvent deal = null)
		{
			// UpdateFromStoreItem reads storeItem and _currencyImageAssets, so both must be
			// assigned before it runs; deal is set afterwards and is first read by the next
			// Update.
			storeItem = item;
			this._currencyImageAssets = currencyImageObject;

			// Custom Initialization
			UpdateFromStoreItem();

			this.deal = deal;
		}

		/// <summary>
		/// Runs every frame so the deal state follows server time without a refresh call.
		/// </summary>
		private void Update()
		{
			// Handle deal stuff here
			if (deal != null)
			{
				// The button stays enabled while the deal is active and either has no limit (Limit
				// 0) or still has stock. With Limit 3, Current 2 it is enabled; at Current 3 it is
				// disabled.
				GetComponent<Button>().enabled = (deal.Limit == 0 || deal.Limit > deal.Current) && deal.IsActive(GameFlow.Instance.ClientServerTimeDiff, GameFlow.Instance.ServerTime);
				// Sold-out branch: taken when the deal is inactive or Current has reached a
				// non-zero Limit exactly.
				if (!deal.IsActive(GameFlow.Instance.ClientServerTimeDiff, GameFlow.Instance.ServerTime) || (deal.Limit != 0 && deal.Limit == deal.Current))
				{
					textTime.text = string.Empty;
					foreach (Image t in ImagesToGrayOnLock)
					{
						t.material = UIGrayscale;
					}

					costIcon.gameObject.SetActive(false);
					// Replaces the price text every frame while sold out; the else branch does not
					// write the price back.
					costQuantity.text = LOC.TXT("__SOLDOUT");
				}
				else
				{
					// Remaining time is the deal end time minus server time. The hh specifier
					// shows only the hours part of the TimeSpan, so 26 hours left shows as
					// 02:00:00.
					textTime.text = (deal.EndTime(GameFlow.Instance.ClientServerTimeDiff) - GameFlow.Instance.ServerTime).ToString(@"hh\:mm\:ss");
					foreach (Image t in ImagesToGrayOnLock)
					{
						t.material = null;
					}

					costIcon.gameObject.SetActive(true);
				}
			}
		}

		#region initialization

		/// <summary>
		/// Fills name, image, quantity, banners and cost from storeItem. Every branch reads only
		/// items[0] and cost[0], so both lists need at least one entry.
		/// </summary>
		private void UpdateFromStoreItem()
		{
			isSDKPurchaseItem = false;
			// Must run before any sprite lookup, because storeItemSize indexes the productSprites
			// arrays below.
			SetSizeFromStoreItemInfo();

			// Set Name image
			itemName.gameObject.SetActive(true);
			itemName.text = LOC.TXT(storeItem.element.name);

			// Reset Banners
			BannerSaleParent.SetActive(false);

			// Logic for what type of item you are buying
			if (storeItem.items[0].info.itemType != ItemType.VirtualCurrency)
			{
				// Extra-amount banners apply only to plain currency, so the whole banner group is
				// hidden for other item types.
				GroupBanners.SetActive(false);

				if (storeItem.items[0].info.itemType == ItemType.LockBox)        // Buying Runes
				{
					// Lockboxes with storetype 5 are drawn as deals: DEALS art, plus a list of
					// rewards instead of a single count.
					if (storeItem.element.storetype == 5)
					{
						itemQuantity.rectTransform.sizeDelta = new Vector2(itemQuantity.rectTransform.sizeDelta.x, DEAL_TEXT_HEIGHT);
						itemQuantity.fontSize = DEAL_DESC_FONT_SIZE;
						// iteminfo holds the loot table id as text; int.Parse throws if it is not
						// numeric.
						LootTableInfo LTinfo = GarrisonSingleton<LootTableManager>.Instance.GetLootTableFromID(int.Parse(storeItem.items[0].info.element.iteminfo));

						StoreArtAsset artAsset = _currencyImageAssets.GetStoreArtAssetFromStoreCategory(StoreCategories.DEALS);

						// The loot table's lockboxid, cast to DealType, picks sprite 0 to 5; any
						// other value leaves the previous sprite in place.
						switch ((DealType)LTinfo.element.lockboxid)
						{
							case DealType.MoneyPackage:
								itemImage.sprite = artAsset.productSprites[0];
								break;

							case DealType.RunePackage:
								itemImage.sprite = artAsset.productSprites[1];
								break;

							case DealType.BeginnerMisPackage:
								itemImage.sprite = artAsset.productSprites[2];
								break;

							case DealType.AdvancedMisPackage:
								itemImage.sprite = artAsset.productSprites[3];
								break;

							case DealType.GoldBundle:
								itemImage.sprite = artAsset.productSprites[4];
								break;

							case DealType.SoulstoneBundle:
								itemImage.sprite = artAsset.productSprites[5];
								break;
						}

						// Builds one line per reward name by adding winmax times the table's qut.
						// Every rune item is grouped under the single localized runes label, so
						// rune sets with winmax 2 and 3 and qut 2 give "10" runes.
						List<LootSetInfo> lootsetInfoList = GarrisonSingleton<LootTableManager>.Instance.GetAllLootSetFromLootTable(LTinfo);
						Dictionary<String, int> itemList = new Dictionary<string, int>();
						foreach (LootSetInfo lootSet in lootsetInfoList)
						{
							ItemInfo itemInfo = GarrisonSingleton<ItemManager>.Instance.GetItemById(lootSet.element.itemid);

							String itemName = GarrisonSingleton<ItemManager>.Instance.GetItemTypeById(itemInfo.element.itemid) == ItemType.RUNE ? LOC.TXT("__RUNES") : LOC.TXT(itemInfo.element.name);
							if (itemList.ContainsKey(itemName))
							{
								itemList[itemName] += lootSet.element.winmax * LTinfo.element.qut;
							}
							else
							{
								itemList.Add(itemName, lootSet.element.winmax * LTinfo.element.qut);
							}
						}

						String itemListString = String.Empty;
						foreach (KeyValuePair<string, int> pair in itemList)
						{
							// Puts a newline before each entry except the first, giving lines such
							// as "10 Runes".
							itemListString += String.IsNullOrEmpty(itemListString) ? pair.Value + " " + pair.Key : "\n" + pair.Value + " " + pair.Key;
						}

						itemQuantity.text = itemListString;
					}
					else
					{
						// Set Rune pack image based on the image and assign their quantity
						var artAsset = _currencyImageAssets.GetStoreArtAssetFromStoreCategory(StoreCategories.RUNES);
						// Rune packs use the index that SetSizeFromStoreItemInfo took from the
						// pack name.
						itemImage.sprite = artAsset.productSprites[storeItemSize];

						// The count comes from the digits in the name key, so "__RUNEPACK_18RUNES"
						// shows "18" followed by the runes label.
						itemQuantity.text = string.Format("{0} {1}", new string(storeItem.element.name.Where(char.IsDigit).ToArray()), LOC.TXT("__RUNES"));
					}
				}
			}
			else        // Buying Plain Currency
			{
				// The sprite is chosen by the currency the item grants, and its position in that
				// currency's list picks the size; unlisted types keep the current sprite.
				switch (GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(storeItem.items[0].info.element.itemid))
				{
					case CurrencyType.GOLD:       // GOLD
						var goldART = _currencyImageAssets.GetStoreArtAssetFromStoreCategory(StoreCategories.ITEM_GOLD);
						itemImage.sprite = goldART.productSprites[storeItemSize];

						break;

					case CurrencyType.DIAMOND:        // DIAMOND
						var diamondART = _currencyImageAssets.GetStoreArtAssetFromStoreCategory(StoreCategories.ITEM_DIAMOND);
						itemImage.sprite = diamondART.productSprites[storeItemSize];

						break;

					case CurrencyType.ENERGY:         // ENERGY
						var energyART = _currencyImageAssets.GetStoreArtAssetFromStoreCategory(StoreCategories.ENERGY);
						itemImage.sprite = energyART.productSprites[storeItemSize];

						break;

					case CurrencyType.SOULSTONE: // Soulstone
						var stoneART = _currencyImageAssets.GetStoreArtAssetFromStoreCategory(StoreCategories.ITEM_SOULSTONE);
						itemImage.sprite = stoneART.productSprites[storeItemSize];

						break;

					default:
						break;
				}

				// Extra Quantity text
				int extraQuantity = storeItem.items[0].extra;
				// Displayed amount includes the bonus: quantity 1000 with extra 200 shows "1,200"
				// in a culture that uses commas for grouping.
				int totalQuantity = storeItem.items[0].quantity + extraQuantity;

				itemQuantity.text = totalQuantity.ToString("N0");

				// Set Extra Amounts
				if (extraQuantity > 0)
				{
					BannerExtraAmountParent.SetActive(false);
					BannerExtraPercentParent.SetActive(true);

					// The bonus is shown as a percent of the base amount, truncated: 200 of 1000
					// gives 20, and 150 of 450 gives 33.
					int equantity = (int)(((float)storeItem.items[0].extra / (float)storeItem.items[0].quantity) * 100);
					ItemExtraPercent.text = equantity + "% " + LOC.TXT("__EXTRA_UPPER");
				}
				else
				{
					BannerExtraAmountParent.SetActive(false);
					BannerExtraPercentParent.SetActive(false);
				}
			}

			// Check Currency type before assigned for 'Cost'
			var currencyType = storeItem.cost[0].currencyType;
			// The cost icon depends on the currency charged, not the one granted. Unsupported
			// types only log a warning and leave the icon as it was.
			switch (currencyType)
			{
				case CurrencyType.DIAMOND:        // Diamond
				case CurrencyType.GOLD:       // Gold
				case CurrencyType.ENERGY: // Energy
					costIcon.sprite = _currencyImageAssets.GetCurrencySpriteFromType(currencyType);
					costIcon.gameObject.SetActive(true);

					break;

				// Cash prices are shown as a formatted price string with no currency icon.
				case CurrencyType.Cash:        // SDK IAP
					costIcon.gameObject.SetActive(false);
					isSDKPurchaseItem = true;

					break;

				default:
					Debug.LogWarning("Item cost type: " + storeItem.cost[0].currencyType + " is not supported");

					break;
			}

			// Set cost for each item
			if (storeItem.cost[0].quantity <= 0)
			{
				costQuantity.text = LOC.TXT("__FREE");
			}
			else if (currencyType == CurrencyType.Cash)        // SDK Purchase
			{
				// The price string is looked up from the IAP SDK by store id.
				string purchaseDisplayPrice = SDKManager.Instance.UnityIAPSDK.GetProductPriceFromStoreId(storeItem.element.storeid.ToString(), storeItem.cost[0].quantity);
				costQuantity.text = purchaseDisplayPrice;
			}
			else
			{
				costQuantity.text = storeItem.cost[0].quantity.ToString("N0");
			}
		}

		/// <summary>
		/// Sets storeItemSize to a sprite index from 0 to 5. Lockboxes are matched by exact name,
		/// and currency items by their position in the list of store items of the same type. Cases
		/// with no match leave the previous value unchanged.
		/// </summary>
		private void SetSizeFromStoreItemInfo()
		{
			if (storeItem.items[0].info.itemType != ItemType.VirtualCurrency)
			{
				if (storeItem.items[0].info.itemType == ItemType.LockBox)
				{
					switch (storeItem.element.name)
					{
						case "__RUNEPACK_2RUNES":
							storeItemSize = 0;

							break;

						case "__RUNEPACK_5RUNES":
							storeItemSize = 1;

							break;

						case "__RUNEPACK_18RUNES":
							storeItemSize = 2;

							break;

						case "__RUNEPACK_36RUNES":
							storeItemSize = 3;

							break;

						case "__RUNEPACK_75RUNES":
							storeItemSize = 4;

							break;

						case "__RUNEPACK_130RUNES":
							storeItemSize = 5;

							break;
					}
				}
			}
			else
			{
				// type1 is cast to ItemIDRef to fetch the store items that sell the same currency.
				var currencyType = (ItemIDRef)storeItem.element.type1;
				var currencyList = GarrisonSingleton<StoreItemManager>.Instance.GetStoreItemsByType(currencyType);
				int lastIndex = currencyList.Count - 1;

				// The last entry is checked first and always gets 5, whatever the list length.
				// With four entries, the fourth maps to 5 while the first three map to 0 to 2.
				if (currencyList[lastIndex].element.storeid == storeItem.element.storeid)
				{
					storeItemSize = 5;
				}
				else if (currencyList[0].element.storeid == storeItem.element.storeid)
				{
					storeItemSize = 0;
				}
				else if (currencyList[1].element.storeid == storeItem.element.storeid)
				{
					storeItemSize = 1;
				}
				else if (currencyList[2].element.storeid == storeItem.element.storeid)
				{
					storeItemSize = 2;
				}
				else if (currencyList[3].element.storeid == storeItem.element.storeid)
				{
					storeItemSize = 3;
				}
				else if (currencyList[4].element.storeid == storeItem.element.storeid)
				{
					storeItemSize = 4;
				}
			}
		}

		#endregion initialization

		#region purchasing
		
		/// <summary>
		/// Click handler: it plays a sound, logs a click event based on what the item grants, and
		/// logs an extra event for lockboxes. The confirmation dialog appears only when
		/// VerifyCurrency returns true.
		/// </summary>
		public void Buy()
		{
			UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);

			switch (GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(storeItem.items[0].info.element.itemid))
			{
				case CurrencyType.DIAMOND:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(
						UnityAnalyticsHelper.Analytics_Monetization.store_item_click_premium,"Diamond", storeItem.element.storeid, storeItem.items[0].quantity.ToString()+"diamond");
					break;
				case CurrencyType.GOLD:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(
						UnityAnalyticsHelper.Analytics_Monetization.store_item_click_soft, "Gold", storeItem.element.storeid, storeItem.items[0].quantity.ToString()+"gold");
					break;
				case CurrencyType.ENERGY:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(
						UnityAnalyticsHelper.Analytics_Monetization.store_item_click_soft, "Energy", storeItem.element.storeid, storeItem.items[0].quantity.ToString()+"energy");
					break;
				case CurrencyType.SOULSTONE:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(
						UnityAnalyticsHelper.Analytics_Monetization.store_item_click_soft, "Soulstone", storeItem.element.storeid, storeItem.items[0].quantity.ToString()+"soulstone");
					break;
			}
			
			// Deals log their DealType name, or "NA" when the loot table is not found; other
			// lockboxes log their localized description.
			if (GarrisonSingleton<ItemManager>.Instance.GetItemTypeById(storeItem.items[0].info.element.itemid) == ItemType.LockBox)
			{
				if (storeItem.element.storetype == 5)
				{
					String type = "NA";
					LootTableInfo LTinfo = GarrisonSingleton<LootTableManager>.Instance.GetLootTableFromID(int.Parse(storeItem.items[0].info.element.iteminfo));
					if (LTinfo != null)
					{
						type = ((DealType)LTinfo.element.lockboxid).ToString();
					}

					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(
						UnityAnalyticsHelper.Analytics_Monetization.store_item_click_soft, "Deal", storeItem.element.storeid,type);
				}
				else
				{
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(
						UnityAnalyticsHelper.Analytics_Monetization.store_item_click_soft, "Rune", storeItem.element.storeid, LOC.TXT(storeItem.description));
				}
			}

			if (VerifyCurrency())
			{
				var currencyType = storeItem.cost[0].currencyType;
				// discount is a percentage off the cost: cost 500 with discount 20 gives a factor
				// of 0.8 and a price of 400, truncated to an integer.
				float discountModifier = (float)(100 - storeItem.cost[0].discount) / 100;
				int currencyQuantity = (int)(storeItem.cost[0].quantity * discountModifier);
				string currencyString;
				if (currencyType == CurrencyType.Cash)
				{
					currencyString = ((float)currencyQuantity / 100).ToString("0.##");
				}
				else
				{
					currencyString = currencyQuantity.ToString("N0");
				}

				// Here the bonus is added as a flat amount, matching the quantity shown on the
				// entry.
				int itemQuantity = storeItem.items[0].quantity + storeItem.items[0].extra;
				string itemName = string.Empty;
				switch (GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(storeItem.items[0].info.element.itemid))
				{
					case CurrencyType.DIAMOND:        // Diamonds
						itemName = itemQuantity.ToString("N0") + " " + LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.DIAMOND));

						break;

					case CurrencyType.GOLD:       // Gold
						itemName = itemQuantity.ToString("N0") + " " + LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.GOLD));

						break;

					case CurrencyType.ENERGY: // Energy
						itemName = itemQuantity.ToString("N0") + " " + LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.ENERGY));

						break;

					case CurrencyType.SOULSTONE:        // Soulstone
						itemName = itemQuantity.ToString("N0") + " " + LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.SOULSTONE));

						break;

					default:
						break;
				}

				// Localize the item name, if it's not Gold or Currency
				if (storeItem.items[0].info.itemType != ItemType.VirtualCurrency)
				{
					itemName = LOC.TXT(storeItem.element.name);
				}

				// Show an If you are sure you want to buy this Item Confirmation UI Box
				var title = LOC.TXT("__CONFIRMATION");
				// The confirmation text is filled with the price, the name of the currency charged
				// and the item name, in that order.
				var message = string.Format(LOC.TXT("__PURCHASECONFIRMATION"), currencyString, LOC.TXT(LocalizedStrings.GetCurrencyLOC(currencyType)), itemName);
				UIMessageView.IconType messageType = UIMessageView.IconType.Info;
				List<UnityEngine.Events.UnityAction> argList = new List<UnityEngine.Events.UnityAction>();
				// BuyItem is the first button action; the second is a no-op, so only the first
				// button goes on to the purchase.
				argList.Add(BuyItem);
				argList.Add(() => { return; });
				UIMessageView.Show(title, message, messageType, buttonActions: argList);
			}
		}

		/// <summary>
		/// Runs after the player confirms. It logs a success event before the server has replied,
		/// updates the energy pricing, then sends the purchase request.
		/// </summary>
		public void BuyItem()
		{
			switch (GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(storeItem.items[0].info.element.itemid))
			{
				case CurrencyType.DIAMOND:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(
						UnityAnalyticsHelper.Analytics_Monetization.store_item_sucpurchase_premium, "Diamond", storeItem.element.storeid, storeItem.items[0].quantity.ToString() + "diamond");
					break;
				case CurrencyType.GOLD:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(
						UnityAnalyticsHelper.Analytics_Monetization.store_item_sucpurchase_soft, "Gold", storeItem.element.storeid, storeItem.items[0].quantity.ToString() + "gold");
					break;
				case CurrencyType.ENERGY:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(
						UnityAnalyticsHelper.Analytics_Monetization.store_item_sucpurchase_soft, "Energy", storeItem.element.storeid, storeItem.items[0].quantity.ToString() + "energy");
					// Each energy purchase raises the profile count that picks the next energy
					// price, so the count must be increased before UpdateEnergyPurchaseCount reads
					// it.
					GarrisonSingleton<ProfileManager>.Instance.EnergyPurchaseCount++;
					UpdateEnergyPurchaseCount();
					break;
				case CurrencyType.SOULSTONE:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(
						UnityAnalyticsHelper.Analytics_Monetization.store_item_sucpurchase_soft, "Soulstone", storeItem.element.storeid, storeItem.items[0].quantity.ToString() + "soulstone");
					break;
			}

			if (GarrisonSingleton<ItemManager>.Instance.GetItemTypeById(storeItem.items[0].info.element.itemid) == ItemType.LockBox)
			{
				if (storeItem.element.storetype == 5)
				{
					String type = "NA";
					LootTableInfo LTinfo = GarrisonSingleton<LootTableManager>.Instance.GetLootTableFromID(int.Parse(storeItem.items[0].info.element.iteminfo));
					if (LTinfo != null)
					{
						type = ((DealType)LTinfo.element.lockboxid).ToString();
					}

					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(
						UnityAnalyticsHelper.Analytics_Monetization.store_item_sucpurchase_soft, "Deal", storeItem.element.storeid, type);
				}
				else
				{
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(
						UnityAnalyticsHelper.Analytics_Monetization.store_item_sucpurchase_soft, "Rune", storeItem.element.storeid, LOC.TXT(storeItem.description));
				}
			}

			// The server request carries only the store id; the server works out price and reward
			// from it.
			var storeBuyItemMsg = StoreAction.CreateCommand<StoreAction>();
			storeBuyItemMsg.Request.StoreActionID = storeItem.element.storeid;

			// Player input is blocked after the request is sent; this method does not unblock it.
			UnitySingleton<NetworkManager>.Instance.QueryServerEvent(storeBuyItemMsg, false);

			// Disallow User APP input, while we wait for a response from the server
			UIMessageView.ToggleBlockScreen(true);
		}

		/// <summary>
		/// Recomputes the energy price from how many times energy has been bought. It returns early
		/// if no item has been set, and logs an error for non-energy items.
		/// </summary>
		public void UpdateEnergyPurchaseCount()
		{
			if (storeItem == null)
			{
				return;
			}

			if (GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(storeItem.items[0].info.element.itemid) != CurrencyType.ENERGY)
			{
				Debug.LogError("Store Energy update failed! Store Item is not an Energy item!");
				return;
			}

			// Update the cost, Cap to the last index (largest amount) of the EnergyCost array in game settings if it is too large
			var clampPurchaseCount = Mathf.Clamp(GarrisonSingleton<ProfileManager>.Instance.EnergyPurchaseCount,
				0, GarrisonSingleton<GameSettingsManager>.Instance.Settings.EnergyCost.Length - 1);

			// Buying Energy increased the energy purchase count
			storeItem.cost[0].quantity = GarrisonSingleton<GameSettingsManager>.Instance.Settings.EnergyCost[clampPurchaseCount];

			costQuantity.text = storeItem.cost[0].quantity.ToString("N0");

			// Update banner view energy, if the main store is open
			WorldManager.Instance._UI._BannerView.UpdateEnergyCostAfterStorePurchase(storeItem.cost[0].quantity);
		}

		/// <summary>
		/// Returns true only for non-cash prices the player can afford. Cash prices start an SDK
		/// payment and return false, so Buy shows no confirmation for them. An unaffordable price
		/// shows an error dialog with one no-op button.
		/// </summary>
		private bool VerifyCurrency()
		{
			var currencyType = storeItem.cost[0].currencyType;
			float discountModifier = (float)(100 - storeItem.cost[0].discount) / 100;
			int currencyQuantity = (int)(storeItem.cost[0].quantity * discountModifier);
			// For this log line extra is used as a percentage, so quantity 1000 with extra 20 logs
			// 1200.
			float extraModifier = (float)(100 + storeItem.items[0].extra) / 100;
			int itemQuantity = (int)(storeItem.items[0].quantity * extraModifier);

			Debug.Log("Buying" + " ItemId " + storeItem.items[0].info.element.itemid + ": " + itemQuantity + storeItem.items[0].info.element.name + " for " + currencyQuantity + " " + currencyType);
			if (currencyType == CurrencyType.Cash)
			{
				// The payment payload is "CashPurchase;" followed by the discounted amount, sent
				// with the store id as the product key.
				SDKManager.Instance.Pay(storeItem.element.storeid.ToString(), "CashPurchase;" + currencyQuantity);

				return false;
			}

			// The discounted price, not the listed one, is compared with the player's balance of
			// the charged currency.
			if (GarrisonSingleton<ProfileManager>.Instance.GetCurrencyByType(currencyType) < currencyQuantity)
			{
				var title = LOC.TXT("__ERROR");
				var message = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(currencyType)));
				UIMessageView.IconType messageType = UIMessageView.IconType.Error;
				List<UnityEngine.Events.UnityAction> argList = new List<UnityEngine.Events.UnityAction>();
				argList.Add(() => { return; });
				UIMessageView.Show(title, message, messageType, buttonActions: argList);
				return false;
			}

			return true;
		}

		#endregion purchasing
	}
}
