/*
 * Serializable store records. StoreItemInfo joins a store table element with the items it grants
 * and its costs. Each item has a quantity and an extra amount, and each cost has a currency type,
 * quantity and discount. IAPProductInfo wraps one in-app product row.
 */
using System;
using System.Collections.Generic;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
        [Serializable]
        public class StoreItemData
        {
            public ItemInfo info;
            public int quantity;
            public int extra;
        }

        [Serializable]
        public class CostData
        {
            public CurrencyType currencyType;
            public int quantity;
            public int discount;
        }

        [Serializable]
        public class StoreItemInfo
        {
            public Info_StoreElement element;
            public List<StoreItemData> items;
            public List<CostData> cost;
            public string description;      // for displaying string directly
        }

        [Serializable]
        public class IAPProductInfo
        {
            public Info_IAPPRODUCT element;
        }
}
