/*
 * Serializable wrappers that each hold a single loot table element or a single loot set element.
 */
using System;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
        [Serializable]
        public class LootTableInfo
        {
            public Info_LootTable element;
        }

        [Serializable]
        public class LootSetInfo
        {
            public Info_LootSet element;
        }
}
