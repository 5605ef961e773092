/*
 * Manages the campaign level picker. Start reads the unlocked level count from game settings and
 * deactivates every button past it. A level click records the level and the CAMPAIGN combat type
 * on GameFlow, then moves to the pre-combat stage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.LanvoFen;
using NMOperation = FensaRo.Garrison.LanvoFen.NMOperation;
using static FensaRo.Garrison.LanvoFen.NMOperation;

namespace FensaRo.Garrison.World
{
	public class CampaignViewUI : ScreenElement
	{
		[Header("Manual Setup Reference")]
		[SerializeField] private List<Button> levelBtnList = new List<Button>();

		public void OnLevelBtnClicked(int level)
		{
			Debug.LogWarning("Selected campaign level:" + level);
			UnitySingleton<GameFlow>.Instance.PlayerEnteredCampaignLevel = level;
			UnitySingleton<GameFlow>.Instance._CombatSettings.Type = FensaRo.Garrison.Utils.MySqlSerialization.CombatType.CAMPAIGN;
			FensaRo.Garrison.World.WorldManager.Instance.PushNext(WorldStage.PRECOMBAT);
		}

		void Start()
		{
			InitialzeCampaignViewUI(GarrisonSingleton<GameSettingsManager>.Instance.Settings.campaignlvls);
		}

		public void InitialzeCampaignViewUI(int unlockedLevelNum)
		{
			DisableLockedLevel(unlockedLevelNum);
		}

		/// <summary>
		/// Button i stands for level i + 1, so with 3 unlocked levels, buttons from index 3 on are
		/// hidden; this method only deactivates buttons and never reactivates them.
		/// </summary>
		private void DisableLockedLevel(int unlockedLevelNum)
		{
			for (int i = 0; i < levelBtnList.Count; i++)
			{
				if ((i + 1) > unlockedLevelNum)
				{
					levelBtnList[i].gameObject.SetActive(false);
				}
			}
		}

	}
}
