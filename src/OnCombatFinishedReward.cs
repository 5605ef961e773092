/*
 * Applies an end-of-combat reward event to the match end menu and the inventory. It does nothing
 * outside the COMBAT stage. Otherwise it marks the reward as received and fills the menu with the
 * loot list, or with an empty list when the table has none. It then stores rune loot as raw runes
 * and finally sets the ranked display from rank, stars and brave points.
 */
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Garrison.NMEvents;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Data.Runes;
using FensaRo.Garrison.Combat;
using static FensaRo.Garrison.Utils.MySqlSerialization;

public class OnCombatFinishedReward
{
	public OnCombatFinishedReward ()
	{
	}

	public static void HandleEvent(CombatFinishedReward evt)
	{
		LootTable table = evt.Table;
		List<KeyValuePair<int, object>> loot = table.GetUnits();

		if (GameFlow.Instance.CurrentStage != OverallStage.COMBAT)
			return;

		CombatManager.Instance.IsCombatRewardReceived = true;

		if (loot == null || loot.Count == 0)
		{
			Debug.Log("No rewards received from current game.");
			List<KeyValuePair<int, object>> emptyLoot = new List<KeyValuePair<int, object>>();
			CombatManager.Instance._UI._MatchEndMenu.InitMatchEndRewards(emptyLoot);
		} else
		{

			CombatManager.Instance._UI._MatchEndMenu.InitMatchEndRewards(loot);

			foreach (KeyValuePair<int, object> obj in loot)
			{

				ItemInfo itemdata = GarrisonSingleton<ItemManager>.Instance.GetItemById(obj.Key);
				ItemType itemType = (ItemType)itemdata.itemType;

				switch (itemType)
				{
					case ItemType.Runes:
						// Rune loot values are cast to a byte-keyed dictionary; other item types
						// are skipped.
						RawRunesContainer rune = new RawRunesContainer((Dictionary<byte, object>)obj.Value);
						GarrisonSingleton<InventoryManager>.Instance.AddRawRune(rune);
						break;
				}

			}
		}

		CombatManager.Instance._UI._MatchEndMenu.InitRankedUI(evt.Rank, evt.Rankstar, evt.BravePoint);
	}
}
