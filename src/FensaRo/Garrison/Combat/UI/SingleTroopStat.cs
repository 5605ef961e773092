/*
 * Fills one row of troop statistics, writing kills, deaths, damage and heal into Text fields
 * indexed by TroopStatType's integer values, or blanks every field for an empty row. Both entry
 * points also set the row's background sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;
using System;

namespace FensaRo.Garrison.Combat.UI {
	public class SingleTroopStat : MonoBehaviour {

		[Header ("UI Fields")]
		public Text[] TroopStats;
		public Image StatBackground;

		#region private vairable
		private TroopItem _MyTroopItem;
		#endregion

		public void InitTroopStat (int troopItemID, int troopLevel, TroopStat stats, TroopStat allStats, Sprite statBackground) {
			StatBackground.sprite = statBackground;

			// The loop casts each index back to the enum, so TroopStats[i] must match enum value
			// i; a shorter array logs an error and stops, leaving no later field written.
			int totalCount = Enum.GetNames (typeof (TroopStatType)).Length;
			for (int i = 0; i < totalCount; i++) {
				if (i >= TroopStats.Length) {
					Debug.LogError ("Stat count exceeds!");
					break;
				}

				switch ((TroopStatType) i) {
				case TroopStatType.TROOPKILL:
					TroopStats[i].text = stats.Kills.ToString ();
					break;
				case TroopStatType.TROOPDEATH:
					TroopStats[i].text = stats.Death.ToString ();
					break;
				case TroopStatType.TROOPDAMAGE:
					// Float totals are rounded for display, e.g. 12.6 shows as 13.
					TroopStats[i].text = Mathf.RoundToInt (stats.Damage).ToString ();
					break;
				case TroopStatType.TROOPHEAL:
					TroopStats[i].text = Mathf.RoundToInt (stats.Heal).ToString ();
					break;
				default:
					break;
				}
			}
		}

		public void InitEmptyStat (Sprite statBackground) {
			StatBackground.sprite = statBackground;

			// Clear the value
			foreach (var item in TroopStats)
				item.text = string.Empty;
		}
	}
}
