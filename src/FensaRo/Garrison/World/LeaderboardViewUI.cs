/*
 * Shows a leaderboard screen with one tab, panel and row container for each LeaderboardUIType
 * value. RequestLeaderboardInfo sends a leaderboard query through NetworkManager.
 * LeaderboardResponse takes one LeaderboardInfo array per type and rebuilds that type's container
 * from SingleLeader rows. Switching tabs stores the chosen type, shows only its panel and fills
 * the stats texts from the local profile's totals. The integer value of each enum member is used
 * as the index into LeaderboardTabs, LeaderboardPanels and LeaderboardContents, so those arrays
 * must be ordered to match the enum.
 */
using System;
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.World;
using static FensaRo.Garrison.LanvoFen.NMOperation;
using FensaRo.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// One leaderboard row, filled in a single InitLeaderStat call after it is instantiated.
    /// </summary>
    public class SingleLeader : MonoBehaviour
    {
        [Header("UI Elements")]
        public Image RankBG;
        public Text RankNum;
        public Text PlayerName;
        public Text GuildName;
        public Image AvatarImage;
        public Text Rating;
        public Image PlayerIndicator;
        public Image[] TextBackgrounds;

        [Header("Color References")]
        public Color TopThreeColor = new Color32(142, 18, 18, 61);
        public Color RegularColor = new Color32(21, 43, 84, 128);

        /// <summary>
        /// rank is the 1-based position; only the upper bound is tested, so rank 3 shows RankBG and
        /// tints every text background with TopThreeColor, while rank 4 hides RankBG and uses
        /// RegularColor.
        /// </summary>
        public void InitLeaderStat(LeaderboardInfo leaderInfo, int rank, Sprite backgroundSprite, Sprite avatarSprite, bool isPlayer)
        {
            bool isTopThree = rank <= 3;
            RankNum.text = rank.ToString();
            RankBG.gameObject.SetActive(isTopThree);
            RankBG.sprite = backgroundSprite;

            PlayerName.text = leaderInfo.Nickname;
            // The rating column shows the entry's Token value.
            Rating.text = leaderInfo.Token.ToString();
            GuildName.text = leaderInfo.guidName;

            AvatarImage.sprite = avatarSprite;

            // The indicator is shown only on the row the caller matched to the local player.
            PlayerIndicator.gameObject.SetActive(isPlayer);

            Color backgroundColor = isTopThree ? TopThreeColor : RegularColor;
            foreach(var img in TextBackgrounds)
            {
                img.color = backgroundColor;
            }
        }
    }

    public class LeaderboardViewUI : ScreenElement
    {
        [Header("Prefab References")]
        public SingleLeader SingleLeaderPrefab;
        public GameObject SingleLeaderDividerPrefab;

        [Header("Panel Navigation")]
        public UITabController[] LeaderboardTabs;
        public GameObject[] LeaderboardPanels;
        public Transform[] LeaderboardContents;

        [Header("Leaderboard Stats")]
        public Text LeaderboardStatsTitle;
        public Text LeaderboardStatsWins;
        public Text LeaderboardStatsLosses;
        public Text LeaderboardStatsWinRate;

        [Header("Art Assets")]
        public AvatarImageObject AvatarArt;
        public RankImageObject RankImageAsset;
        /// <summary>
        /// Set by SwitchLeaderboardType and read by UpdateLeaderboard to choose the panel and the
        /// stats block.
        /// </summary>
        private LeaderboardUIType _CurrentLeaderboardType;
        private int _CurrentLeaderboardIndex;
        private bool _IsFriend;
        private bool _IsGuild;
        private List<PlayerInfo> _FriendInfo = null;
        private List<PlayerInfo> _GuildMemberInfo = null;
        /// <summary>
        /// Tab 0 is shown straight after the request is queued, without waiting for the reply, so
        /// its rows stay as they were until LeaderboardResponse rebuilds them.
        /// </summary>
        public void InitLeaderboard() 
        {
            RequestLeaderboardInfo();
            SwitchLeaderboardType(0);
        }

        public void RequestLeaderboardInfo()
        {
            FensaRo.Garrison.LanvoFen.NMOperation.LeaderboardAction action = NMServerCommand<FensaRo.Garrison.LanvoFen.NMOperation.LeaderboardAction.EventRequest, FensaRo.Garrison.LanvoFen.NMOperation.LeaderboardAction.EventResponse>.CreateCommand<FensaRo.Garrison.LanvoFen.NMOperation.LeaderboardAction>();
            NetworkManager.Instance.QueryServerEvent(action, false);
        }



        /// <summary>
        /// Every enum value is looked up with the dictionary indexer, so a response missing any
        /// type throws KeyNotFoundException and leaves the later boards unbuilt.
        /// </summary>
        public void LeaderboardResponse(Dictionary<LeaderboardUIType, LeaderboardInfo[]> responseInfo)
        {
            Array typeArray = Enum.GetValues(typeof(LeaderboardUIType));
            int length = typeArray.Length;
            foreach(LeaderboardUIType type in typeArray)
            {
                LeaderboardInfo[] boardInfo = responseInfo[type];
                int boardIndex = (int)type;
                PopulateIndexedBoard(boardIndex, boardInfo);
            }
        }

        /// <summary>
        /// Old rows are removed first, then one row is added per entry in array order, so array
        /// order sets the rank: the first entry is rank 1. Unity's Destroy is deferred until the
        /// end of the frame, so the old children still exist during this call. A divider goes in
        /// after the third row: 5 entries give rows 1, 2, 3, a divider, then rows 4 and 5. With
        /// fewer than three entries there is no divider, and an empty array just clears the
        /// container.
        /// </summary>
        public void PopulateIndexedBoard(int leaderboardIndex, LeaderboardInfo[] leaderInfo)
        {
            foreach(Transform child in LeaderboardContents[leaderboardIndex])
            {
                Destroy(child.gameObject);
            }

            int rank = 1;
            foreach(LeaderboardInfo single in leaderInfo)
            {
                SingleLeader newInfoBlock = Instantiate(SingleLeaderPrefab);

                Sprite rankBG;
                switch(rank)
                {
                case 1:
                    rankBG = RankImageAsset.FirstRankBGSprite;
                    break;
                case 2:
                    rankBG = RankImageAsset.SecondRankBGSprite;
                    break;
                case 3:
                    rankBG = RankImageAsset.ThirdRankBGSprite;
                    break;
                default:
                    rankBG = RankImageAsset.GeneralRankBGSprite;
                    break;
                }

                Sprite avatarSprite = AvatarArt.FindSpriteByID(single.Avatar);
                // The row is marked as the player's own when its MasterID equals the logged-in
                // profile's MasterId.
                bool isPlayer = single.MasterID == ProfileManager.Instance.MasterId;
                newInfoBlock.InitLeaderStat(single, rank, rankBG, avatarSprite, isPlayer);

                // Passing false keeps the prefab's local layout values relative to the container
                // instead of its world position.
                newInfoBlock.transform.SetParent(LeaderboardContents[leaderboardIndex], false);
                
                if(rank == 3)
                {
                    GameObject newDivider = Instantiate(SingleLeaderDividerPrefab);
                    newDivider.transform.SetParent(LeaderboardContents[leaderboardIndex], false);
                }

                rank ++;
            }
        }

        /// <summary>
        /// Tabs call this with an index; it is cast straight to the enum. Each tab is set to
        /// selected only when its position equals that index.
        /// </summary>
        public void SwitchLeaderboardType(int currentTypeIndex)
        {
            _CurrentLeaderboardType = (LeaderboardUIType)currentTypeIndex;
            for(int i = 0; i < LeaderboardTabs.Length; i ++)
            {
                LeaderboardTabs[i].ToggleTabSelected(i == currentTypeIndex);
            }
            UpdateLeaderboard();         
        }


        public void SwitchLeaderboardTimeSpan(int type)
        {

        }

        /// <summary>
        /// Every panel is hidden first, then only the panel at the current type's index is shown,
        /// so exactly one stays visible.
        /// </summary>
        public void UpdateLeaderboard()
        {
            //Disable All
            foreach(GameObject panel in LeaderboardPanels)
            {
                panel.SetActive(false);
            }

            //Enable Target
            LeaderboardPanels[(int)_CurrentLeaderboardType].SetActive(true);

            //Populate Text
            switch(_CurrentLeaderboardType)
            {
            case LeaderboardUIType.PVP:
                LeaderboardStatsTitle.text = LOC.TXT("__PVPSTATS");
                LeaderboardStatsWins.text = ProfileManager.Instance.Info.data.pvptotalwin.ToString();
                // Win rate is wins divided by total times 100, rounded, with a zero total shown as
                // "0%" to avoid dividing by zero. For 7 wins of 9 games this gives 77.78, shown as
                // "78%". Mathf.RoundToInt rounds halves to even, so 1 win of 8 games shows "12%".
                // Losses are total minus wins, here 9 - 7 = 2.
                LeaderboardStatsWinRate.text = ProfileManager.Instance.Info.data.pvptotal == 0 ? "0%" : Mathf.RoundToInt(((float)ProfileManager.Instance.Info.data.pvptotalwin / (float)ProfileManager.Instance.Info.data.pvptotal) * 100f).ToString() + "%";
                LeaderboardStatsLosses.text = (ProfileManager.Instance.Info.data.pvptotal - ProfileManager.Instance.Info.data.pvptotalwin).ToString();
                break;
            case LeaderboardUIType.QUICKMATCH:
                LeaderboardStatsTitle.text = LOC.TXT("__QUICKMATCHSTATS");
                LeaderboardStatsWins.text = ProfileManager.Instance.Info.data.qmtotalwin.ToString();
                LeaderboardStatsWinRate.text = ProfileManager.Instance.Info.data.qmtotal == 0 ? "0%" : Mathf.RoundToInt(((float)ProfileManager.Instance.Info.data.qmtotalwin / (float)ProfileManager.Instance.Info.data.qmtotal) * 100f).ToString() + "%";
                LeaderboardStatsLosses.text = (ProfileManager.Instance.Info.data.qmtotal - ProfileManager.Instance.Info.data.qmtotalwin).ToString();
                break;
            case LeaderboardUIType.BOSS:
                LeaderboardStatsTitle.text = LOC.TXT("__SIEGESTATS");
                LeaderboardStatsWins.text = ProfileManager.Instance.Info.data.rmtotalwin.ToString();
                LeaderboardStatsWinRate.text = ProfileManager.Instance.Info.data.rmtotal == 0 ? "0%" : Mathf.RoundToInt(((float)ProfileManager.Instance.Info.data.rmtotalwin / (float)ProfileManager.Instance.Info.data.rmtotal) * 100f).ToString() + "%";
                LeaderboardStatsLosses.text = (ProfileManager.Instance.Info.data.rmtotal - ProfileManager.Instance.Info.data.rmtotalwin).ToString();
                break;
            }
        }

        /// <summary>
        /// Goes back to the MAIN world stage.
        /// </summary>
        public void OnBackClicked()
        {
            WorldManager.Instance.PushNext(WorldStage.MAIN, false);
        }
    }
}
