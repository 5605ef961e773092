/*
 * Shows one level reward card: its level label, a frame and claim control chosen by reward status,
 * and its reward items. InitProgressCard must be called first, because it sets the cached level
 * and reward data and creates the minor reward list that graying out iterates. Pressing claim
 * sends a reward request to the server and grays the card at once. The card does not wait for a
 * response and does not change its cached status, so the parent view also checks the reward
 * manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Utils;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.LanvoFen;

namespace FensaRo.Garrison.World
{
    public class SingleProgressCard : MonoBehaviour
    {
        [Header("UI Elements")] 
        public Text LevelText;
        public GameObject GroupNeutralFrame;
        public GameObject GroupReadyFrame;

        [Header("Reward Elements")] 
        public SingleQuestReward MajorQuestReward;
        public Transform MinorQuestParent;
        private List<SingleQuestReward> _minorQuestRewards;

        [Header("Claim Buttons")]
        public GameObject GroupLocked;
        public GameObject GroupCompleted;
        public Button ButtonClaim;

        [Header("Prefabs")] 
        public SingleQuestReward QuestRewardPrefab;
        public Material UIGrayscale;

        private ProgressionViewUI _ParentView;
        /// <summary>
        /// The parent view uses this level to order its status checks and to index the reward
        /// manager's list.
        /// </summary>
        [field: HideInInspector] public int myLevel { get; private set; }
        [field: HideInInspector] public RewardData myRewardData { get; private set; }

        public void InitProgressCard(int level, RewardData rewardData, ProgressionViewUI parentView)
        {
            //init data from inputs
            this.myLevel = level;
            this._ParentView = parentView;
            this.myRewardData = rewardData;

            //set level number UI
            LevelText.text = LOC.TXT("__LV") + " " + level.ToString();

            //determine card frame color, claim button status, and reward info
            RewardStatus curStatus = rewardData.status;
            // Exactly one frame is active: the ready frame only for PENDING, and the neutral frame
            // for every other status.
            GroupNeutralFrame.SetActive(curStatus != RewardStatus.PENDING);
            GroupReadyFrame.SetActive(curStatus == RewardStatus.PENDING);

            this.SetClaimButton(curStatus);

            this.InitRewardContent(rewardData.info);

            //if the card was already collected, gray it out here
            if (curStatus == RewardStatus.FINISHED)
            {
                this.SetProgressCardToCollected();
            }
        }

        private void SetClaimButton(RewardStatus rewardStatus)
        {
            // Each status shows at most one of the three controls, and any status other than these
            // three hides all of them.
            GroupLocked.SetActive(rewardStatus == RewardStatus.LOCKED);
            GroupCompleted.SetActive(rewardStatus == RewardStatus.FINISHED);
            ButtonClaim.gameObject.SetActive(rewardStatus == RewardStatus.PENDING);
        }

        private void InitRewardContent(RewardInfo info)
        {
            //first destroy any prior quest rewards in the minor parent
            foreach (Transform child in MinorQuestParent)
                Destroy(child.gameObject);

            // Any earlier list is replaced, so graying out only affects rewards created by this
            // call.
            this._minorQuestRewards = new List<SingleQuestReward>();

            int numElements = info.rewards.Count;

            for (int i = 0; i < numElements; i++)
            {
                int itemId = info.rewards[i].info.element.itemid;
                int itemQuantity = info.rewards[i].quantity;

                //if this is a gold passport, init the major quest reward UI
                if (itemId == 1)
                {
                    //major reward
                    this.MajorQuestReward.InitReward(itemId, itemQuantity);
                }
                else
                {
                    //minor reward
                    SingleQuestReward newQuestReward = Instantiate<SingleQuestReward>(QuestRewardPrefab);
                    newQuestReward.InitReward(itemId, itemQuantity);
                    // With worldPositionStays set to false, the reward keeps the prefab's local
                    // layout under the parent.
                    newQuestReward.gameObject.transform.SetParent(MinorQuestParent, false);
                    this._minorQuestRewards.Add(newQuestReward);
                }
            }
        }

        public void OnClaimButtonPressed()
        {
            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);

            //build request
            NMOperation.RewardAction clientCommand = NMServerCommand<NMOperation.RewardAction.EventRequest, NMOperation.RewardAction.EventResponse>.CreateCommand<NMOperation.RewardAction>();
            // The request identifies the reward by the id in the card's cached reward data.
            clientCommand.Request.RewardID = myRewardData.info.element.rewardid;

            //claim
            UnitySingleton<NetworkManager>.Instance.QueryServerEvent(clientCommand, false);

            // The card is grayed out right after the request is sent, without waiting for a reply
            // from the server.
            SetProgressCardToCollected();
        }

        public void SetProgressCardToCollected()
        {
            GroupNeutralFrame.SetActive(true);
            GroupReadyFrame.SetActive(false);
            // The frame and button changes match the FINISHED state, and the grayscale material
            // marks the level label as done.
            LevelText.material = this.UIGrayscale;

            this.MajorQuestReward.GrayOutUI();
            foreach (SingleQuestReward minorReward in this._minorQuestRewards)
                minorReward.GrayOutUI();

            this.SetClaimButton(RewardStatus.FINISHED);
        }
    }
}
