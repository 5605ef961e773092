/*
 * Displays and claims today's daily reward. InitDailyReward looks up the reward for the current
 * day, rebuilds its reward cards and sets the button state. OnClaimClicked sends a RewardAction
 * and sets _claimSent, which locks the button. Update then checks every frame until the reward's
 * status becomes FINISHED, and clears the flag so the view switches to collected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// Daily login reward: shows today's reward (the daily reward whose group is today's day of
    /// the week) and claims it with a RewardAction. The reward handler marks it finished, and the
    /// view then shows it as collected.
    /// </summary>
    public class DailyRewardViewUI : ScreenElement
    {
        [Header("Localization")]
        public Text[] AllLocalizationTextField;

        [Header("UI Fields")]
        public Text RewardName;
        public Text ContinuousLoginText;
        public Transform RewardCardParent;
        public SingleRewardCard RewardCardPrefab;
        public Button ClaimButton;
        public GameObject CollectedGroup;

        RewardData _todaysReward;
        bool _claimSent;

        void Start()
        {
            foreach (Text text in AllLocalizationTextField)
                text.text = LOC.TXT("__" + text.name);
        }

        public void InitDailyReward()
        {
            // DayOfWeek comes from the local clock and casts to 0 for Sunday through 6 for
            // Saturday. A null result means there is no reward today, and the view shows it as
            // already collected.
            _todaysReward = GarrisonSingleton<RewardManager>.Instance.GetDailyReward((int)DateTime.Now.DayOfWeek);
            _claimSent = false;

            DestroyChildren(RewardCardParent);
            RewardName.text = _todaysReward == null ? string.Empty : LOC.TXT(_todaysReward.info.element.name);
            ContinuousLoginText.text = GarrisonSingleton<ProfileManager>.Instance.ContinuousLogin.ToString();
            if (_todaysReward != null)
            {
                foreach (ItemData item in _todaysReward.info.rewards)
                {
                    SingleRewardCard card = Instantiate(RewardCardPrefab);
                    card.InitCard(item.info.element.itemid, item.quantity);
                    card.transform.SetParent(RewardCardParent, false);
                }
            }
            UpdateClaimState();
        }

        void Update()
        {
            // The claim is done once the reward handler has marked the reward finished.
            if (_claimSent && _todaysReward.status == RewardStatus.FINISHED)
            {
                _claimSent = false;
                UpdateClaimState();
            }
        }

        void UpdateClaimState()
        {
            bool collected = _todaysReward == null || _todaysReward.status == RewardStatus.FINISHED;
            // The button stays disabled while a claim is in flight, so a second tap before the
            // reply cannot send a duplicate request.
            ClaimButton.interactable = !collected && !_claimSent;
            CollectedGroup.SetActive(collected);
        }

        public void OnClaimClicked()
        {
            // The same checks are repeated here, so a click that still gets through sends nothing
            // when there is no reward, it is already finished or a claim is pending.
            if (_todaysReward == null || _todaysReward.status == RewardStatus.FINISHED || _claimSent)
                return;

            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_COLLECT_REWARD);
            NMOperation.RewardAction action = NMOperation.RewardAction.CreateCommand<NMOperation.RewardAction>();
            action.Request.RewardID = _todaysReward.info.element.rewardid;
            NetworkManager.Instance.QueryServerEvent(action);

            // Set after sending. If the status never turns FINISHED, the button stays disabled
            // until InitDailyReward runs again.
            _claimSent = true;
            UpdateClaimState();
        }

        public void OnCloseClicked()
        {
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_BACK);
            WorldManager.Instance.PushNext(WorldStage.MAIN);
        }
    }
}
