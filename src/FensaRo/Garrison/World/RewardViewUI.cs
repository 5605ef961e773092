/*
 * Builds the row of timed reward chests. InitRewardView fetches the timed rewards, sorts them by
 * timer limit from largest to smallest, and creates one SingleRewardBox for each. Each box's chest
 * size, sprites and animation prefab come from its position in that order. The boxes are kept in
 * _AllRewards, where FinishCollectingReward, FinishCollectingLockBox and CloseAllRewardBoxes find
 * them. Only InitRewardView clears that list; DestroyAllRewardBoxes removes the GameObjects but
 * leaves the list as it is.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace FensaRo.Garrison.World
{
    public class RewardViewUI : ScreenElement
    {
        [Header("UI Fields")]
        public Text[] AllLocalizationTextField;
        public Transform RewardParent; // where the rewards should be parented to?

        [Header("Art Fields")]
        public GameObject SmallBoxAnimationPrefab;
        public GameObject MediumBoxAnimationPrefab;
        public GameObject LargeBoxAnimationPrefab;

        [Header("Prefab References")]
        public GameObject SingleRewardBoxItem;

        [Header("Art Assets")]
        public ChestImageObject ChestImageAssets;
        public MenuImageObject MenuImageAssets;


        /// <summary>
        /// Holds the boxes in display order (sorted by limit, largest first). Later calls use the
        /// last index and the timed id to find boxes.
        /// </summary>
        private List<SingleRewardBox> _AllRewards = new List<SingleRewardBox>();


        void Start()
        {
            LocalizeAllTexts();
        }

        void LocalizeAllTexts()
        {
            foreach (Text t in AllLocalizationTextField)
            {
                t.text = LOC.TXT("__" + t.name);
            }
        }

        public void InitRewardView()
        {
            _AllRewards.Clear();
            List<TimedRewardInfo> allTimedRewards = GarrisonSingleton<TimedRewardManager>.Instance.GetTimedRewardByType(ItemType.TimedItem);
            // Descending order, e.g. limits 60, 3600 and 600 end up as 3600, 600, 60.
            allTimedRewards.Sort((x, y) => y.timedData.limit.CompareTo(x.timedData.limit)); // SORT BY TIMER LIMIT, LARGE -> SMALL

            for (int i = 0; i < allTimedRewards.Count; i++)
            {
                TimedRewardInfo _info = allTimedRewards[i];

                GameObject _defaultReward = Instantiate(SingleRewardBoxItem);
                Image _defaultRewardImage = _defaultReward.GetComponent<Image>();
                SingleRewardBox _rewardBox = _defaultReward.GetComponent<SingleRewardBox>();

                // If the prefab has no SingleRewardBox, the instantiated object is neither
                // parented nor tracked.
                if (_rewardBox)
                {
                    _rewardBox.InitButtonSprites(MenuImageAssets.buttonGreen, MenuImageAssets.buttonGrey);

                    RewardChestSize RCSEnum;
                    GameObject boxAnimPrefab;

                    // Size depends only on position: index 0 is SMALL, 1 is MEDIUM, and every
                    // later index is LARGE.
                    if (i == 0)
                    {
                        RCSEnum = RewardChestSize.SMALL;
                        boxAnimPrefab = SmallBoxAnimationPrefab;
                    }
                    else if (i == 1)
                    {
                        RCSEnum = RewardChestSize.MEDIUM;
                        boxAnimPrefab = MediumBoxAnimationPrefab;
                    }
                    else
                    {
                        RCSEnum = RewardChestSize.LARGE;
                        boxAnimPrefab = LargeBoxAnimationPrefab;
                    }

                    Sprite closedClip = ChestImageAssets.GetChestSpriteFromSize(RCSEnum, true);
                    Sprite closedFrontClip = ChestImageAssets.GetChestSpriteFromSize(RCSEnum, false);
                    Sprite openFrontClip = ChestImageAssets.GetOpenFrontChestSpriteFromSize(RCSEnum);

                    _rewardBox.InitBoxSprites(RCSEnum, boxAnimPrefab, closedClip, closedFrontClip, openFrontClip);
                    _rewardBox.InitRewardBox(_info);

                    // init box and backing graphics
                    if (i > 1)
                    {
                        _rewardBox.InitRewardLargeBox(_info.element.acquireid);
                    }

                    _rewardBox.transform.SetParent(RewardParent, false);
                    _AllRewards.Add(_rewardBox);
                }
            }
        }

        public void DestroyAllRewardBoxes()
        {
            // Destroys every child under RewardParent, including any that were not created by
            // InitRewardView.
            foreach (Transform child in RewardParent)
            {
                Destroy(child.gameObject);
            }
        }

        public void FinishCollectingReward(int timedID)
        {
            // Matches by timedid. When no box matches, nothing happens.
            SingleRewardBox _currBtn = _AllRewards.Find(x => x.MyTimedReward.element.timedid == timedID);
            if (_currBtn != null)
            {
                _currBtn.FinishCollectingReward();
            }
        }

        public void FinishCollectingLockBox()
        {
            if (_AllRewards.Count == 0)
            {
                return;
            }

            // Uses the last tracked box, which after the sort has the smallest timer limit.
            _AllRewards[_AllRewards.Count - 1].FinishCollectingReward();
        }

        public void CloseAllRewardBoxes()
        {
            foreach (SingleRewardBox _rewardBox in _AllRewards)
            {
                _rewardBox.CloseRewardBox();
            }
        }
    }
}
