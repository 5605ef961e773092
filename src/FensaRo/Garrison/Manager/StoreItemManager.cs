/*
 * Loads store entries and in-app product entries from JSON files, decompressing them first when
 * GameSettings.UseEncryption is set, and serves them to callers. Create runs Load for the store
 * file, while LoadIAPProduct is a separate public call that must run before GetIAPProduct returns
 * anything but null. Each store row becomes a StoreItemInfo with one or two items resolved through
 * ItemManager and one or two costs, and rows whose first item can't be resolved are dropped. The
 * static converters turn a store entry or a mail goods map into a RewardInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;

namespace FensaRo.Garrison.Manager
{
	public class StoreItemManager : GarrisonSingleton<StoreItemManager>
	{
		private List<StoreItemInfo> m_items;
		private List<IAPProductInfo> m_iapProduct;

		public StoreItemManager()
		{
		}

		public static StoreItemManager Create(string path)
		{
			_this = new StoreItemManager();
			
			if (!_this.Load(path))
			{
				Debug.LogError("Failed to initialize StoreItemManager");
				// Clearing the instance keeps a manager whose m_items is null or partial from
				// staying assigned.
				_this = null;
				return null;
			}

			return _this;
		}

		private bool Load(string path)
		{
			if (!System.IO.File.Exists(path))
			{
				Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
				return false;
			}

			try
			{
				string data = GameSettings.Instance.UseEncryption ? FensaRo.Utils.NMCompress.Decompress(System.IO.File.ReadAllBytes(path)) : System.IO.File.ReadAllText(path);
				Info_StoreElement[] storeItems = JsonHelper.FromJson<Info_StoreElement>(data);
				m_items = new List<StoreItemInfo>();
				
				foreach (var storeItem in storeItems)
				{
					StoreItemInfo storeItemInfo = new StoreItemInfo()
					{
						element = storeItem,
						description = storeItem.name + "_DESC",
						items = new List<StoreItemData>(),
						cost = new List<CostData>(),
					};
					
					// Rows whose first item is unknown are skipped. The load still succeeds, with
					// fewer entries.
					if(PopulateItemAndCost(storeItemInfo, storeItem))
						m_items.Add(storeItemInfo);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("Failed to load info_store.json: " + ex.Message);
				return false;
			}

			return true;
		}

		public bool LoadIAPProduct(string path)
		{
			if (!System.IO.File.Exists(path))
			{
				Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
				return false;
			}

			try
			{
				string data = GameSettings.Instance.UseEncryption ? FensaRo.Utils.NMCompress.Decompress(System.IO.File.ReadAllBytes(path)) : System.IO.File.ReadAllText(path);
				Info_IAPPRODUCT[] storeItems = JsonHelper.FromJson<Info_IAPPRODUCT>(data);
				// m_iapProduct stays null if the file is missing. A throw partway through leaves
				// the rows added before it in the list.
				m_iapProduct = new List<IAPProductInfo>();
				
				foreach (var storeItem in storeItems)
				{
					IAPProductInfo storeItemInfo = new IAPProductInfo()
					{
						element = storeItem,
					};
					
					m_iapProduct.Add(storeItemInfo);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("Failed to load info_Product.json: " + ex.Message);
				return false;
			}

			return true;
		}
		
		private bool PopulateItemAndCost(StoreItemInfo storeItemInfo, Info_StoreElement storeItem)
		{
			//Get info about type1
			ItemInfo itemInfo = ItemManager.Instance.GetItemById(storeItem.type1);
			// type1 is required. Without it the row is rejected, so every stored entry has
			// items[0].
			if (itemInfo == null)
			{
				Debug.LogWarning("ItemId: " + storeItem.type1 + " not found in ItemManager (info_itemtable.json)!");
				return false;
			}

			//Add item 1

			var storeItemData = new StoreItemData {info = itemInfo, quantity = storeItem.quantity1, extra = storeItem.extra1};
			storeItemInfo.items.Add(storeItemData);

			
			//Check if there is value in type2
			if(storeItem.type2 != 0)
			{
				//Get info about type2
				ItemInfo itemInfo2 = ItemManager.Instance.GetItemById(storeItem.type2);
				if (itemInfo2 == null)
				{
					Debug.LogWarning("ItemId: " + storeItem.type2 + " not found in ItemManager (info_itemtable.json)!");
				}
				else
				{
					//Add item 2
					storeItemData = new StoreItemData { info = itemInfo2, quantity = storeItem.quantity2, extra = storeItem.extra2};
					storeItemInfo.items.Add(storeItemData);
				}
			}
			
			//Populate cost1
			var cost = new CostData();
			cost.currencyType = GetCurrencyTypeByItemId(storeItem.ctype1);
			cost.quantity = storeItem.cquantity1;
			cost.discount = storeItem.cdiscount1;
			// The first cost is always added, so cost[0] exists for every stored row, which the
			// sorting below relies on.
			storeItemInfo.cost.Add(cost);
			
			//Check if there is something in cost2
			if(storeItem.ctype2 != 0)
			{
				//Populate cost2
				cost = new CostData();
				cost.currencyType = GetCurrencyTypeByItemId(storeItem.ctype2);
				cost.quantity = storeItem.cquantity2;
				cost.discount = storeItem.cdiscount2;
				storeItemInfo.cost.Add(cost);
			}
			
			return true;
		}

		/// <summary>
		/// Maps the fixed currency item ids, for example 2 to Gold and 100 to XP. Any other id,
		/// including 0, gives CurrencyType.NA.
		/// </summary>
		public CurrencyType GetCurrencyTypeByItemId(int itemId)
		{
			switch (itemId)
			{
				case 1: return CurrencyType.Diamond;
				case 2: return CurrencyType.Gold;
				case 3: return CurrencyType.Energy;
				case 4: return CurrencyType.Cash;
				case 8: return CurrencyType.SoulStone;
				case 100: return CurrencyType.XP;
				default: return CurrencyType.NA;
			}
		}
		
		public List<StoreItemInfo> GetStoreItems()
		{
			return m_items;
		}
		
		public List<IAPProductInfo> GetIAPProduct()
		{
			return m_iapProduct;
		}
		
		public List<StoreItemInfo> GetStoreItemsSorted()
		{
			// Orders by storetype ascending, then by the enum value of the first currency
			// descending, then by the first cost quantity ascending. It returns a new list and
			// leaves m_items unchanged.
			var sortedList = m_items.OrderBy(o => o.element.storetype)
									.ThenByDescending(o => o.cost[0].currencyType)
									.ThenBy(o => o.cost[0].quantity).ToList();
            
			return sortedList;
		}

		public StoreItemInfo GetStoreItemById(int storeActionId)
		{
			return m_items.Find(o => o.element.storeid == storeActionId);
		}

		public List<StoreItemInfo> GetStoreItemsByType(ItemIDRef type)
		{
			return m_items.FindAll(o => o.element.type1 == (int)type);
		}
		
		public StoreItemInfo GetSkillStoreItemById(int skillItemID)
		{
			// Matches only the first item of each store row and returns the first such row, or
			// null.
			return m_items.Find(o => o.items[0].info.element.itemid == skillItemID);
		}
		
		public static RewardInfo ConvertStoreInfoToRewardInfo(StoreItemInfo storeInfo)
		{
			var items = new List<ItemData>();
			foreach (var storeItemData in storeInfo.items)
			{
				//Add items
				ItemData item = new ItemData()
				{
					info = storeItemData.info,
					quantity = storeItemData.quantity + storeItemData.extra
				};
				items.Add(item);
			}

			//Create Remap Item
			var newItem = new RewardInfo()
			{
				rewardGroupType = RewardGroupType.NA,
				rewards = items
			};

			return newItem;
		}
		
		public static RewardInfo ConvertMailToRewardInfo(Dictionary<int,int> goods)
		{
			var items = new List<ItemData>();
			// Keeps every map entry even when GetItemById finds no item for the key. The order
			// follows the dictionary's enumeration.
			var allItems = goods.Select(o => new ItemData()
			{
				info = ItemManager.Instance.GetItemById(o.Key), quantity = o.Value
			}).ToList();
			
			foreach (var item in allItems)
			{
				items.Add(item);
			}
			
			//Create Remap Item
			var newItem = new RewardInfo()
			{
				rewardGroupType = RewardGroupType.NA,
				rewards = items
			};

			return newItem;
		}
	}
}
