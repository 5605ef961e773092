/*
 * Serializable item records: ItemInfo pairs an item table element with its item type, and ItemData
 * adds a quantity of that item.
 */
using System;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
        [Serializable]
        public class ItemInfo
        {
            public Info_ItemTableElement element;
            public ItemType itemType;
        }

        [Serializable]
        public class ItemData
        {
            public ItemInfo info;
            public int quantity;
        }
}
