/*
 * Item record for raw runes that adds an integer rarity to the item and quantity inherited from
 * ItemData.
 */
using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
public class RawruneData : ItemData {
		public int rarity;
}
}
