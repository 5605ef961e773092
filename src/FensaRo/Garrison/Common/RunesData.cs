/*
 * Serializable rune records: upgrade data with a rarity and cost table, rune words listed as rune
 * ids and attribute ids, and a wrapper for one rune attribute row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
        [Serializable]
        public class RuneUpgradeInfo
        {
            public Info_RuneUpgrade element;
            public ItemInfo info;
            public RuneRarity rarity;
            /// <summary>
            /// This is a multidimensional array, a field type that Unity's JsonUtility and
            /// inspector serialization skip.
            /// </summary>
            public int[,] cost;
        }

        [Serializable]
        public class RuneWordInfo
        {
            public Info_RuneWord runeWord;
            public List<int> runeIDs;
            public List<int> runeWordAttrIDs;
        }

        [Serializable]
        public class RuneWordAttrInfo
        {
            #region for json parsing

            public Info_RuneAttr runeWordAttr;

            #endregion
        }
}
