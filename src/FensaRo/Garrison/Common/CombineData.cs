/*
 * Serializable records for combining items: CombineInfo joins a combine table element and combine
 * type with the target item and its list of source items, each given as item, level and quantity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
        [Serializable]
        public class CombineData
        {
            public ItemInfo info;
            public int level;
            public int quantity;
        }

        [Serializable]
        public class CombineInfo
        {
            public Info_CombineElement element;
            public CombineType combineType;
            public ItemInfo targetItem;
            public List<CombineData> sourceItems;
        }
}
