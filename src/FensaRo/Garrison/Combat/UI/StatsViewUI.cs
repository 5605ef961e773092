/*
 * Builds the post-match statistics screen. LoadAllStats clears earlier rows, shows the win or lose
 * group from the match-end result, sums each team's per-troop stats into a team total, sorts
 * troops by kills, and hands both lists to the player and opponent builders. Each builder creates
 * one stat row and one troop card per troop. It then pads the stat column up to four rows, and the
 * card row up to the mode's troop limit, with empty entries. The two buttons return to the
 * match-end stage or leave the match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Utils;
using System;
using FensaRo.Garrison.Manager;
using DG.Tweening;

namespace FensaRo.Garrison.Combat.UI
{
    public class StatsViewUI : ScreenElement
    {
        /// <summary>
        /// Each listed Text is localized in Start with the key __ plus its GameObject name.
        /// </summary>
        [Header("UI Fields")]
        public Text[] AllLocalizationTextField;

        public GameObject WinGroup;

        public GameObject LoseGroup;

        [Header("Player Elements")]
        public Transform MyStatsParent;
        public Transform MyTroopTeamParent;

        [Header("Opponent Elements")]
        public Transform OppoStatParent;
        public Transform OppoTroopTeamParent;

        [Header("Prefab References")]
        public SingleTroopStat SingleTroopStatPrefab;
        public TroopTeamCard TroopTeamCardPrefab;

        [Header("Art Assets")]
        public TroopImageObject TroopArtAssets;
        public CombatImageObject CombatImageAssets;
        /// <summary>
        /// Number of stat rows each side shows; rows beyond the team's troop count are filled with
        /// empty stats.
        /// </summary>
        const int TOTAL_STAT_ROWS = 4;

        private void Start()
        {
            LocalizeAllTexts();
        }

        private void LocalizeAllTexts()
        {
            for (int i = 0; i < AllLocalizationTextField.Length; i++)
            {
                AllLocalizationTextField[i].text = LOC.TXT($"__{AllLocalizationTextField[i].name}");
            }
        }

        /// <summary>
        /// Safe to call repeatedly in the sense that all four parents are emptied first, so rows
        /// from an earlier load do not stack. It reads CombatManager's match-end menu, local team
        /// and team lookup, so it expects those to be set.
        /// </summary>
        public void LoadAllStats()
        {
            DestroyChildren(MyStatsParent);
            DestroyChildren(OppoStatParent);
            DestroyChildren(MyTroopTeamParent);
            DestroyChildren(OppoTroopTeamParent);

            WinGroup.SetActive(CombatManager.Instance._UI._MatchEndMenu.IsWinner);

            LoseGroup.SetActive(!CombatManager.Instance._UI._MatchEndMenu.IsWinner);

            TeamManager localTeam = CombatManager.Instance.LocalTeam;
            // Team ids are treated as 1 and 2: a local TeamId of 1 selects team 2, and any other
            // id selects team 1.
            TeamManager remoteTeam = CombatManager.Instance.GetTeamManagerById(localTeam.TeamId == 1 ? 2 : 1);
            // Every troop's stats are added into one team-wide TroopStat, which each row receives
            // alongside its own stats.
            TroopStat localAllStats = new TroopStat();
            TroopStat remoteAllStats = new TroopStat();
            List<KeyValuePair<int, TroopStat>> localTeamStatsSort = new List<KeyValuePair<int, TroopStat>>();
            List<KeyValuePair<int, TroopStat>> remoteTeamStatsSort = new List<KeyValuePair<int, TroopStat>>();

            foreach (var stat in localTeam.TeamCollectedStat.AllTroopStats)
            {
                localAllStats.AddUpStat(stat.Value);
                localTeamStatsSort.Add(stat);
            }

            foreach (var stat in remoteTeam.TeamCollectedStat.AllTroopStats)
            {
                remoteAllStats.AddUpStat(stat.Value);
                remoteTeamStatsSort.Add(stat);
            }

            // Negating CompareTo sorts by kills in descending order, so troops with 7 and 3 kills
            // are listed 7 first. List.Sort is unstable, so troops with equal kills can appear in
            // any order.
            localTeamStatsSort.Sort(delegate(KeyValuePair<int, TroopStat> x, KeyValuePair<int, TroopStat> y)
            {
                return -x.Value.Kills.CompareTo(y.Value.Kills);
            });

            remoteTeamStatsSort.Sort(delegate(KeyValuePair<int, TroopStat> x, KeyValuePair<int, TroopStat> y)
            {
                return -x.Value.Kills.CompareTo(y.Value.Kills);
            });

            CreatePlayerStatsAndTroopCards(localAllStats, localTeamStatsSort);
            CreateOpponentStatsAndTroopCards(remoteAllStats, remoteTeamStatsSort);
        }

        /// <summary>
        /// Local troop levels come from the player's own inventory, looked up by each troop's item
        /// ID; stat rows and cards are added in sorted order.
        /// </summary>
        private void CreatePlayerStatsAndTroopCards(TroopStat LocalAllStats, List<KeyValuePair<int, TroopStat>> LocalTeamStatsSort)
        {
            int localTeamCount = 0;
            foreach (var stat in LocalTeamStatsSort)
            {
                var troopItemID = stat.Key;
                var troopItem = GarrisonSingleton<InventoryManager>.Instance.GetItemById(troopItemID) as TroopItem;

                //Create team stats
                var singleTroopStat = Instantiate(SingleTroopStatPrefab);
                singleTroopStat.InitTroopStat(troopItemID, troopItem.level, stat.Value, LocalAllStats, CombatImageAssets.PlayerStatBackground);
                // Passing false to SetParent keeps the prefab's local layout values under the
                // parent instead of preserving its world position.
                singleTroopStat.transform.SetParent(MyStatsParent, false);

                //Create troop cards
                var troopTeamCard = Instantiate(TroopTeamCardPrefab);
                troopTeamCard.InitTeamCard(troopItemID, troopItem.level, TroopArtAssets, false);
                troopTeamCard.transform.SetParent(MyTroopTeamParent, false);

                localTeamCount++;
            }

            // Padding counts: with a troop limit of 5 and 3 troops there are 2 empty cards, and 4
            // minus 3 gives 1 empty stat row. A negative count adds nothing because the loops do
            // not run.
            int remainTroopCardSlot = CombatManager.GetCurrentModeTroopLimit() - localTeamCount;
            int remainStatCards = TOTAL_STAT_ROWS - localTeamCount;

            LoadEmptyTroopCards(remainTroopCardSlot, MyTroopTeamParent);
            LoadEmptyStatCard(remainStatCards, false);
        }

        /// <summary>
        /// The opponent is the room player whose MasterID differs from the local client's. In a
        /// weekly boss match every troop uses BossLevel. Otherwise levels come from that player's
        /// troop list, defaulting to 1 when the item ID is not found.
        /// </summary>
        private void CreateOpponentStatsAndTroopCards(TroopStat RemoteAllStats, List<KeyValuePair<int, TroopStat>> RemoteTeamStatsSort)
        {
            RoomPlayerInfo remotePlayerInfo = GameRoom.Instance.CurrentRoomPlayers.Find(x => x.MasterID != UnitySingleton<NetworkManager>.Instance.Client.MasterID);


            int remoteTeamCount = 0;
            foreach (var stat in RemoteTeamStatsSort)
            {
                var troopItemID = stat.Key;
                var troopdata = remotePlayerInfo.Troops.Find(x => x.ItemID == troopItemID);

                //Create team stats
                var singleTroopStat = Instantiate(SingleTroopStatPrefab);
                int troopLevel = 1;
                if (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MySqlSerialization.MatchType.WEEKLY_BOSS_MATCH)
                { troopLevel = UnitySingleton<GameFlow>.Instance._CombatSettings.BossLevel; }
                else 
                { troopLevel = troopdata != null ? troopdata.Level : 1; }

                singleTroopStat.InitTroopStat(troopItemID, troopLevel, stat.Value, RemoteAllStats, CombatImageAssets.OpponentStatBackground);
                singleTroopStat.transform.SetParent(OppoStatParent, false);


                //Create troop cards
                var troopTeamCard = Instantiate(TroopTeamCardPrefab);
                troopTeamCard.InitTeamCard(troopItemID, troopLevel, TroopArtAssets, true);
                troopTeamCard.transform.SetParent(OppoTroopTeamParent, false);

                remoteTeamCount++;
            }

            // Same padding rule as the player side, using the opponent's troop count.
            int remainTroopCardSlot = CombatManager.GetCurrentModeTroopLimit() - remoteTeamCount;
            int remainStatCards = TOTAL_STAT_ROWS - remoteTeamCount;

            LoadEmptyTroopCards(remainTroopCardSlot, OppoTroopTeamParent);
            LoadEmptyStatCard(remainStatCards, true);
        }

        /// <summary>
        /// Adds that many placeholder cards; a total of zero or less adds none.
        /// </summary>
        private void LoadEmptyTroopCards(int total, Transform cardParent)
        {
            for (int i = 0; i < total; i++)
            {
                var troopTeamCard = Instantiate(TroopTeamCardPrefab);
                troopTeamCard.transform.SetParent(cardParent, false);
                troopTeamCard.InitEmptyTeamCard();
            }
        }

        /// <summary>
        /// Placeholder stat rows use the same side-specific background as real rows, picked by
        /// isEnemy.
        /// </summary>
        private void LoadEmptyStatCard(int total, bool isEnemy)
        {
            for (int i = 0; i < total; i++)
            {
                var parent = isEnemy ? OppoStatParent : MyStatsParent;
                var sprite = isEnemy ? CombatImageAssets.OpponentStatBackground : CombatImageAssets.PlayerStatBackground;
                var remainStat = Instantiate(SingleTroopStatPrefab);
                remainStat.transform.SetParent(parent, false);
                remainStat.InitEmptyStat(sprite);
            }
        }

        /// <summary>
        /// Returns to the MATCHEND stage rather than leaving the match.
        /// </summary>
        public void BackToMatchEnd()
        {
            CombatManager.Instance.PushNext(CombatStage.MATCHEND);
        }

        /// <summary>
        /// Leaves the match through GameFlow.
        /// </summary>
        public void BackToWorld()
        {
            UnitySingleton<GameFlow>.Instance.QuitMatch();
        }
    }
}
