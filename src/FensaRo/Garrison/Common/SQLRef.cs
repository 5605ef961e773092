/*
 * Groups fixed integer codes for platforms, store purchase categories and item kinds, and each
 * nested class acts as a named set of constants. The values within each set start at 1 and count
 * up by one.
 */
using UnityEngine;

namespace FensaRo.Garrison.Common { 
	public class SQLRef {
		public class PlatformType
		{
			public const int Common = 1;
			public const int Mobile = 2;
			public const int Standalone = 3;
			public const int iOS = 4;
			public const int Android = 5;
			public const int WindowsPhone = 6;
			public const int OSX = 7;
			public const int Windows = 8;
			public const int Linux = 9;
		}

		public class StoreType
		{
			public const int BuyDiamond = 1;
			public const int BuyResources = 2;
			public const int BuyDefense = 3;
			public const int BuyOffense = 4;
			public const int BuyDecoration = 5;
			public const int BuyShield = 6;
		}

		public class ItemType
		{
			public const int ITEM_DIAMOND = 1;
			public const int ITEM_GOLD = 2;
			public const int ITEM_SOUL = 3;
			public const int ITEM_CASH = 4;
		}
	}
}
