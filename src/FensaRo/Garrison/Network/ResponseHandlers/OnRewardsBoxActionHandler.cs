/*
 * Handles a server reply to opening a rewards box. It turns the returned item map into a
 * RewardData and routes it to the UI for the current stage. Each entry's key is an item ID: runes
 * are added to the inventory and listed, while virtual currency is only listed. When the response
 * carries data and a positive reward ID, the stored reward's type and group are copied and that
 * reward is marked finished. Nothing happens for a non-OK return code.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.LanvoFen;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Data.Runes;
using System;
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;
using FensaRo.Utils;

namespace FensaRo.Garrison.Network.ResponseHandlers {
	public class OnRewardsBoxActionHandler {

		public static void HandleEvent(NMOperation.RewardsBoxAction evt) {

			if (evt.ReturnCode == FensaRo.Utils.ReturnCodes.OK) {

				var reward = new RewardData();
				var rewardDataInfos = new List<ItemData>();

				var rewards = evt.Response.GetRewards();
				// Entries of any other item type are neither added to the inventory nor listed in
				// the reward.
				foreach (KeyValuePair<int, object> _info in rewards) {

					var item = ItemManager.Instance.GetItemById(_info.Key);
					if (item.itemType == ItemType.Runes) {
						RawRunesContainer runes = new RawRunesContainer((Dictionary<byte, object>)_info.Value);
						InventoryManager.Instance.AddRawRune(runes);
						rewardDataInfos.Add(new RawruneData() { info = item, quantity = runes.Count, rarity = runes.Rarity});
					}
					if (item.itemType == ItemType.VirtualCurrency) {
						rewardDataInfos.Add(new ItemData() { info = item, quantity = (int)_info.Value });
					} 		
				}

				reward.info = new RewardInfo() {
					rewards = rewardDataInfos,
					element = new Info_RewardElement() {
						rewardid = evt.Response.RewardID
					}
				};

				// With no data or a reward ID of 0, the group type is set to NA, which keeps the
				// lockbox finish step below from running.
				if (evt.Response.Exist (NMOperation.RewardsBoxAction.RESPONSE_KEY.DATA) && evt.Response.RewardID > 0) {
					RewardData _reward = RewardManager.Instance.GetRewardById (evt.Response.RewardID);
					reward.info.rewardType = _reward.info.rewardType;
					reward.info.rewardGroupType = _reward.info.rewardGroupType;

					_reward.status = RewardStatus.FINISHED;

				} else {
					reward.info.rewardGroupType = RewardGroupType.NA;
				}

				if (GameFlow.Instance.CurrentStage != OverallStage.WORLD) {

					// Before MATCHEND or STATS, the match-end menu builds its display from the raw
					// map. After that point, the built reward is kept in RewardReceivedOutOfWorld
					// instead.
					if(CombatManager.Instance.CurrentCombat != CombatStage.MATCHEND && CombatManager.Instance.CurrentCombat != CombatStage.STATS){
						CombatManager.Instance._UI._MatchEndMenu.InitMatchEndRewards(rewards);
					}else{
						RewardManager.Instance.RewardReceivedOutOfWorld.Add(reward);
					}
				} else {
					
					bool tmp_isRewardStageActive = WorldManager.Instance.CurrentGarrison == WorldStage.REWARD;
					bool tmp_storeViewIsActive = WorldManager.Instance._UI._StoreView.gameObject.activeInHierarchy;
					// The reward stage counts as the source only while the store view is hidden.
					// This flag is passed to OnRewardBoxClaimSucc and also gates the lockbox
					// finish.
					bool tmp_givingRewardFromRewardStageUI = tmp_isRewardStageActive && !tmp_storeViewIsActive;
					bool tmp_givingRewardFromQuestStageUI = WorldManager.Instance.CurrentGarrison == WorldStage.QUESTS;
					WorldManager.Instance.OnRewardBoxClaimSucc(reward, tmp_givingRewardFromRewardStageUI);

					if (tmp_givingRewardFromRewardStageUI && reward.info.rewardGroupType == RewardGroupType.LOCKBOX) {
						WorldManager.Instance._UI._RewardView.FinishCollectingLockBox ();
					}

					if (tmp_givingRewardFromQuestStageUI) {
						WorldManager.Instance._UI._QuestView.UpdateNotificationUI ();
					}

				}
		

			}
		}
	}
}
