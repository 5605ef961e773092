/*
 * Shows one achievement stage as a row and lets the player claim its reward. InitAchievement must
 * be called first. It stores the reward data, switches the claim, ongoing, completed and reward
 * groups by status, and then fills in the texts and reward slots. UpdateUI builds a description
 * and a "current / target" progress line for the achievement type. For that it reads live counts
 * from the player XP and profile managers and targets from the reward manager.
 * ClaimAchievementReward later uses the stored reward's id to send a claim request to the server.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.LanvoFen.NMOperation;
using FensaRo.Garrison.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Utils;
using UnityEngine;
using UnityEngine.UI;


namespace FensaRo.Garrison.World
{
	public class SingleAchievementView : MonoBehaviour
	{
		[Header("UI Fields")]
		public Text AchievementName;
		public Text AchievementContent;
		/// <summary>
		/// Fixed pool of reward slots. InitRewardContent fills as many as there are rewards and
		/// hides the rest.
		/// </summary>
		public SingleAchievementReward[] AllAchievementRewards;
		public Text ClaimButtonText;
		public GameObject ClaimRewardGroup;
		public GameObject AchievementCompletedGroup;
		public GameObject AchievementOngoingGroup;
		public GameObject RewardGroup;
		public Image AchievementBackground;
		public Text ProgressText;

		/// <summary>
		/// Supplies the light and dark row backgrounds used to mark claimable rows.
		/// </summary>
		public MenuImageObject _menuImageObject;
		public CurrencyImageObject _currencyImageObject;

		/// <summary>
		/// Set by InitAchievement. The list screen reads it through MyReward when sorting, and the
		/// claim request reads it for the reward id.
		/// </summary>
		private RewardData _MyReward;

		public RewardData MyReward => _MyReward;

		public void InitAchievement(RewardData data, int currentStage, int totalStages)
		{
			this._MyReward = data;
			RewardInfo rewardInfo = data.info;
			
			// The group flags follow status: PENDING shows the claim group, LOCKED shows the
			// ongoing group, and FINISHED shows only the completed group with the reward group
			// hidden.
			ClaimRewardGroup.SetActive(data.status == RewardStatus.PENDING);
			AchievementOngoingGroup.SetActive(data.status == RewardStatus.LOCKED);
			RewardGroup.SetActive(data.status != RewardStatus.FINISHED);
			AchievementCompletedGroup.SetActive(data.status == RewardStatus.FINISHED);

			AchievementBackground.sprite = data.status == RewardStatus.PENDING ? _menuImageObject.lightRectangle : _menuImageObject.darkRectangle;

			// The claim label is localized only when the claim group is visible, that is, only for
			// pending stages.
			if (ClaimRewardGroup.activeSelf)
			{
				ClaimButtonText.text = LOC.TXT("__" + ClaimButtonText.name);
			}
			
			AchievementType type = GarrisonSingleton<RewardManager>.Instance.GetAchievementType(rewardInfo);
			
			UpdateUI(type, rewardInfo);
			InitRewardContent(rewardInfo);
		}

		public void ClaimAchievementReward()
		{
			RewardAction operation = NMServerCommand<RewardAction.EventRequest, RewardAction.EventResponse>.CreateCommand<RewardAction>();
			// Only the reward id goes into the request. A claim made before InitAchievement would
			// have no reward to read.
			operation.Request.RewardID = _MyReward.info.element.rewardid;

			UnitySingleton<NetworkManager>.Instance.QueryServerEvent(operation);
		}

		private void UpdateUI(AchievementType type, RewardInfo info)
		{
			this.AchievementName.text = LOC.TXT(info.element.name);
			// Start empty, so a type with no case leaves the description as it was and shows " / "
			// as progress.
			string current = string.Empty;
			string target = string.Empty;

			switch (type)
			{
				case AchievementType.LEVEL:

					this.AchievementContent.text = LOC.TXT("__ACH_C_LEVEL_PRE") + info.element.reach_lvl + LOC.TXT("__ACH_C_LEVEL_POST");
					current = GarrisonSingleton<PlayerXpManager>.Instance.GetCurrentLevel().ToString();
					target = info.element.reach_lvl.ToString();

					break;

				case AchievementType.GOLDCOLLECTION:

					this.AchievementContent.text = LOC.TXT("__ACH_C_GOLDCOLLECTION_PRE") + info.element.gold_coll + LOC.TXT("__ACH_C_GOLDCOLLECTION_POST");
					current = GarrisonSingleton<ProfileManager>.Instance.Info.data.goldgain.ToString();
					target = info.element.gold_coll.ToString();

					break;

				case AchievementType.PVPWIN:

					// The win and combat cases differ only in the localization key. They all
					// format the target count into the text and read the player's count for the
					// reward's combat type and reward type from the profile.
					this.AchievementContent.text = string.Format(LOC.TXT("__ACH_WIN_DESC"),
						GarrisonSingleton<RewardManager>.Instance.GetRewardTargetWinCount(info));

					current = GarrisonSingleton<ProfileManager>.Instance.GetPlayerWinCountByCombatType(
						GarrisonSingleton<RewardManager>.Instance.GetRewardTargetCombatType(info), (RewardType) info.rewardType).ToString();
					target = GarrisonSingleton<RewardManager>.Instance.GetRewardTargetWinCount(info).ToString();

					break;

				case AchievementType.QMWIN:

					this.AchievementContent.text = string.Format(LOC.TXT("__ACH_QM_WIN_DESC"),
						GarrisonSingleton<RewardManager>.Instance.GetRewardTargetWinCount(info));

					current = GarrisonSingleton<ProfileManager>.Instance.GetPlayerWinCountByCombatType(
						GarrisonSingleton<RewardManager>.Instance.GetRewardTargetCombatType(info), (RewardType) info.rewardType).ToString();
					target = GarrisonSingleton<RewardManager>.Instance.GetRewardTargetWinCount(info).ToString();

					break;

				case AchievementType.RMWIN:

					this.AchievementContent.text = string.Format(LOC.TXT("__WEEKLY_RANKED_WIN_DESC"),
						GarrisonSingleton<RewardManager>.Instance.GetRewardTargetWinCount(info));

					current = GarrisonSingleton<ProfileManager>.Instance.GetPlayerWinCountByCombatType(
						GarrisonSingleton<RewardManager>.Instance.GetRewardTargetCombatType(info), (RewardType) info.rewardType).ToString();
					target = GarrisonSingleton<RewardManager>.Instance.GetRewardTargetWinCount(info).ToString();

					break;

				case AchievementType.PVPCOMBAT:

					this.AchievementContent.text = string.Format(LOC.TXT("__DAILY_GAMES_DESC"),
						GarrisonSingleton<RewardManager>.Instance.GetRewardTargetCombatCount(info));

					current = GarrisonSingleton<ProfileManager>.Instance.GetPlayerCombatCountByCombatType(
						GarrisonSingleton<RewardManager>.Instance.GetRewardTargetCombatType(info), (RewardType) info.rewardType).ToString();
					target = GarrisonSingleton<RewardManager>.Instance.GetRewardTargetCombatCount(info).ToString();

					break;

				case AchievementType.QMCOMBAT:

					this.AchievementContent.text = string.Format(LOC.TXT("__WEEKLY_QM_GAMES_DESC"),
						GarrisonSingleton<RewardManager>.Instance.GetRewardTargetCombatCount(info));

					current = GarrisonSingleton<ProfileManager>.Instance.GetPlayerCombatCountByCombatType(
						GarrisonSingleton<RewardManager>.Instance.GetRewardTargetCombatType(info), (RewardType) info.rewardType).ToString();
					target = GarrisonSingleton<RewardManager>.Instance.GetRewardTargetCombatCount(info).ToString();

					break;

				case AchievementType.RMCOMBAT:

					this.AchievementContent.text = string.Format(LOC.TXT("__WEEKLY_RANKED_GAMES_DESC"),
						GarrisonSingleton<RewardManager>.Instance.GetRewardTargetCombatCount(info));

					current = GarrisonSingleton<ProfileManager>.Instance.GetPlayerCombatCountByCombatType(
						GarrisonSingleton<RewardManager>.Instance.GetRewardTargetCombatType(info), (RewardType) info.rewardType).ToString();
					target = GarrisonSingleton<RewardManager>.Instance.GetRewardTargetCombatCount(info).ToString();

					break;
			}

			// For example, a player at level 7 on a level-10 stage sees "7 / 10".
			this.ProgressText.text = string.Format("{0} / {1}", current, target);
		}

		private void InitRewardContent(RewardInfo info)
		{
			int nRealRewardCount = info.rewards.Count;

			// Loops to the smaller of the reward count and the slot count. With two rewards and
			// three slots, slots zero and one are filled.
			for (var i = 0; i < (nRealRewardCount < AllAchievementRewards.Length ? nRealRewardCount : AllAchievementRewards.Length); i++)
			{
				AllAchievementRewards[i].gameObject.SetActive(true);
				AllAchievementRewards[i].AchievementRewardAmount.text = info.rewards[i].quantity.ToString();

				// Only currency rewards get a new icon. Other item types keep whatever sprite the
				// slot already had.
				if(info.rewards[i].info.itemType == ItemType.CURRENCY)
				{
					CurrencyType currency = GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(info.rewards[i].info.element.itemid);					
					AllAchievementRewards[i].AchievementRewardType.sprite = _currencyImageObject.GetCurrencySpriteFromType(currency);
				}
			}

			// Hides the slots from the reward count upward: slot two in the example above. When
			// there are more rewards than slots, this loop does not run and the extra rewards are
			// not shown.
			for (int i = nRealRewardCount; i < AllAchievementRewards.Length; i++)
			{				
				AllAchievementRewards[i].gameObject.SetActive(false);
			}
		}
	}
}
