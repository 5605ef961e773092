/*
 * Pairs a rune id with a rarity as a plain data holder; nothing in this class compares or sorts.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data.Items;
using FensaRo.Garrison.Data.Runes;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static FensaRo.Garrison.Common.UIMessageView;

namespace FensaRo.Garrison.World
{
    public class RuneSortInfo
    {
        public int runeID;
        public int runeRarity;
    }
}
