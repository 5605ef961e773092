/*
 * Builds the achievement list screen with at most one row per achievement type. Each row shows
 * that type's current stage, taken from the reward manager. The list is rebuilt every time the
 * screen is enabled. Rows are sorted with claimable stages first, locked stages next and finished
 * chains last, and are only then attached to the parent, so their sibling order follows the sort.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
	public class AchievementViewUI : ScreenElement
	{
		[Header("Prefabs")]
		public GameObject SingleAchievement;
		public Transform AchievementParent;

		/// <summary>
		/// Each text is localized with the key formed by "__" plus its GameObject name.
		/// </summary>
		public Text[] AllLocalizationTextField;
		
		private List<SingleAchievementView> _AllAchievementList = new List<SingleAchievementView>();
		
		private void Start()
		{
			LocalizeAllTexts();
		}
		
		/// <summary>
		/// Runs on every activation, so reopening the screen discards the old rows and reflects
		/// current reward states.
		/// </summary>
		private void OnEnable()
		{
			LoadAchievement();
		}

		public void LoadAchievement()
		{
			// Clears both the view list and the instantiated children, so repeated loads don't
			// stack duplicate rows.
			_AllAchievementList.Clear();
			DestroyChildren(AchievementParent);
			
			foreach (AchievementType type in System.Enum.GetValues(typeof(AchievementType)))
			{
				if (type == AchievementType.NA)
					continue;
				
				List<RewardData> allDatasByType = GarrisonSingleton<RewardManager>.Instance.GetAchievementsByType(type);
				
				for (var idx = 0; idx < allDatasByType.Count; idx++)
				{
					// Picks the first pending or locked stage of the chain. A finished stage is
					// picked only when it is the last entry, so a fully completed chain still
					// shows one row. A type with no data shows nothing.
					if (allDatasByType[idx].status == RewardStatus.PENDING || allDatasByType[idx].status == RewardStatus.LOCKED || (allDatasByType[idx].status == RewardStatus.FINISHED && idx == allDatasByType.Count - 1))
					{
						GameObject singleRow = Instantiate(SingleAchievement);
						SingleAchievementView view = singleRow.GetComponent<SingleAchievementView>();
						
						if(view)
						{
							view.InitAchievement(allDatasByType[idx], idx, allDatasByType.Count);
							_AllAchievementList.Add(view);
						}

						// Stops after the first match, even when the prefab lacks the view
						// component, so each type yields one row at most.
						break;
					}
				}
			}

			SortAchievementByType();
			
			foreach (SingleAchievementView view in _AllAchievementList)
			{
				view.transform.SetParent(AchievementParent, false);
			}
		}
		
		private void LocalizeAllTexts()
		{
			foreach (Text text in AllLocalizationTextField)
			{
				text.text = LOC.TXT("__" + text.name);
			}
		}

		private void SortAchievementByType()
		{
			// Orders rows pending, then locked, then finished. Rows with equal status are ordered
			// by achievement type. For example, PENDING against LOCKED returns -1, and two
			// FINISHED rows fall through to the type comparison.
			_AllAchievementList.Sort((x, y) =>
			{
				if (x.MyReward.status == RewardStatus.FINISHED 
				    && y.MyReward.status != RewardStatus.FINISHED)
					return 1;

				if (x.MyReward.status != RewardStatus.FINISHED
				    && y.MyReward.status == RewardStatus.FINISHED)
					return -1;

				if (x.MyReward.status == RewardStatus.PENDING
				    && y.MyReward.status != RewardStatus.PENDING)
					return -1;

				if (x.MyReward.status != RewardStatus.PENDING
				    && y.MyReward.status == RewardStatus.PENDING)
					return 1;

				return GarrisonSingleton<RewardManager>.Instance.GetAchievementType(x.MyReward.info)
					.CompareTo(GarrisonSingleton<RewardManager>.Instance.GetAchievementType(y.MyReward.info));
			});
		}
	}
}
