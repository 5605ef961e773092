/*
 * Loads the rank-upgrade table from a JSON file and keeps it in file order. The file is
 * decompressed first when the game's encryption setting is on. Also holds the season number, end
 * time and reward id given by the server. Rank ids are turned into localized names and Roman tier
 * strings. Entries sharing a nameentry form one rank level, and tiers count down through them in
 * list order, so the file's order matters.
 */
using UnityEngine;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using System.Collections.Generic;
using System;
using System.IO;
using FensaRo.Utils;

namespace FensaRo.Garrison.Manager
{
    public class RankManager : GarrisonSingleton<RankManager>
    {
        /// <summary>
        /// Set only by UpdateSeasonInfo and left at defaults until it is called.
        /// </summary>
        private DateTime m_seasonEndTime;
        private int m_seasonRewardID;
        private int m_seasonNumber;
        /// <summary>
        /// Filled once by Load in file order. Tier numbering and the "first" lookups below depend
        /// on that order.
        /// </summary>
        List<RankUpgradeInfo> m_rankUpgradeInfos = new List<RankUpgradeInfo>();



        /// <summary>
        /// If loading fails, _this is cleared and null is returned, so callers must check the
        /// result.
        /// </summary>
        public static RankManager Create(string path)
        {
            _this = new RankManager();
            if (!_this.Load(path))
            {
                Debug.LogError("Failed to initialize RankManager");
                _this = null;
                return null;
            }

            return _this;
        }

        /// <summary>
        /// A missing file or any exception while reading or parsing returns false.
        /// </summary>
        bool Load(string path)
        {
            if (File.Exists(path) == false)
            {
                Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
                return false;
            }

            try
            {
                string json = GameSettings.Instance.UseEncryption ? NMCompress.Decompress(File.ReadAllBytes(path)) : File.ReadAllText(path);
                Info_Rankupgrade[] upgrades = JsonHelper.FromJson<Info_Rankupgrade>(json);

                foreach (var upgrade in upgrades)
                {
                    RankUpgradeInfo info = new RankUpgradeInfo {element = upgrade};
                    m_rankUpgradeInfos.Add(info);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Failed to load info_rankupgrade.json: " + ex.Message);
                return false;
            }
            return true;
        }

        public void UpdateSeasonInfo(int seasonNumber, long endTimeTicks, int seasonRewardID)
        {
            m_seasonNumber = seasonNumber;
            m_seasonRewardID = seasonRewardID;
            // endTimeTicks are DateTime ticks, 100-nanosecond units from year 1.
            m_seasonEndTime = new DateTime(endTimeTicks);
        }

        public int GetSeasonNumber()
        {
            return m_seasonNumber;
        }

        public string GetSeasonEndTimeString()
        {
            // Only days and hours of the gap to server time are shown. Example: 2 days 5 hours 40
            // minutes shows "2 <days> 5 <hours>". After the end time both values are negative.
            TimeSpan time = m_seasonEndTime - UnitySingleton<GameFlow>.Instance.ServerTime;
            return string.Format("{0} {1} {2} {3}", time.Days, LOC.TXT("__DAYS"), time.Hours, LOC.TXT("__HOURS"));
        }

        /// <summary>
        /// Season End Reward ID
        /// </summary>
        /// <returns> reward id </returns>
        public int GetSeasonRewardID()
        {
            return m_seasonRewardID;
        }

        public List<RankUpgradeInfo> GetAllRanks()
        {
            return m_rankUpgradeInfos;
        }

        public RankUpgradeInfo GetRankById(int rankid)
        {
            // List.Find returns null when no entry matches, and the name and tier helpers
            // dereference the result directly.
            return m_rankUpgradeInfos.Find(o => o.element.rankid == rankid);
        }

        public RankLevel GetRankLevelFromRankId(int rankid)
        {
            RankUpgradeInfo info = m_rankUpgradeInfos.Find(o => o.element.rankid == rankid);
            return GetRankLevelFromRankInfo(info);
        }

        public RankLevel GetRankLevelFromRankInfo(RankUpgradeInfo rankinfo)
        {
            // Convert namenentry "__[RANK NAME]"" to "[RANK NAME]" format
            string rankLevelString = rankinfo.element.nameentry.Substring(2);
            // Do a string Parse To Enum
            return (RankLevel)Enum.Parse(typeof(RankLevel), rankLevelString);
        }

        public string GetRankNameFromRankId(int rankid)
        {
            string entry = GetRankById(rankid).element.nameentry;
            return LOC.TXT(entry);
        }

        public string GetRankNameFromRankLevel(RankLevel rankLevel)
        {
            // Builds the localization key as "__" plus the upper-cased enum name.
            return LOC.TXT("__" + rankLevel.ToString().ToUpper());
        }

        public string GetFullRankNameFromRankId(int rankid)
        {
            string rankName = GetRankNameFromRankId(rankid);
            string rankTier = GetRankTierString(rankid);

            return string.Format("{0} {1}", rankName, rankTier);
        }

        /// <summary>
        /// Example: a rank with 4 tiers gives "&lt;name&gt; IV - I", highest tier first.
        /// </summary>
        public string GetRankRangeStringFromRankId(int rankid)
        {
            string name = GetRankNameFromRankId(rankid);

            int totalTier = GetTotalRankTiersForRankId(rankid);
            string t = ToRoman(totalTier);

            return string.Format("{0} {1} - {2}", name, t, "I");
        }

        public string GetRankRangeStringFromRankLevel(RankLevel rankLevel)
        {
            string name = GetRankNameFromRankLevel(rankLevel);

            int totalTier = GetTotalRankTiersForLevel(rankLevel);
            string t = ToRoman(totalTier);

            return string.Format("{0} {1} - {2}", name, t, "I");
        }

        public int GetTotalRankTiersForRankId(int rankid)
        {
            string nameEntry = GetRankById(rankid).element.nameentry;

            // Counts every entry sharing the rank's nameentry, which is the number of tiers of
            // that rank.
            return m_rankUpgradeInfos.FindAll(o => o.element.nameentry == nameEntry).Count;
        }

        public int GetTotalRankTiersForLevel(RankLevel rankLevel)
        {
            string name = "__" + rankLevel.ToString().ToUpper();
            return m_rankUpgradeInfos.FindAll(o => o.element.nameentry == name).Count;
        }

        public int GetTotalStarRequireForLevel(RankLevel rankLevel)
        {
            string name = "__" + rankLevel.ToString().ToUpper();
            // Uses the first matching entry in list order, and throws if the level has no entry.
            return m_rankUpgradeInfos.Find(o => o.element.nameentry== name).element.starrequire;
        }

        /// <summary>
        /// For rank like "Cadet IV", what we get from string is "IV", but based on the database configuration,
        /// rank Id is actually counting from 1. So we need to convert the rank Id to the equivalent tier number.
        /// </summary>
        /// <param name="rankid">the given rank Id</param>
        /// <returns> the tier number of the Rank Id </returns>
        public int GetRankTierFromRankId(int rankid)
        {
            string name = GetRankById(rankid).element.nameentry;

            // Example: entries with rankids 5, 6, 7 and 8 in list order give 5 → IV (4), 6 → 3, 8
            // → 1.
            List<RankUpgradeInfo> list = m_rankUpgradeInfos.FindAll(o => o.element.nameentry == name);

            // Count tiers down from the highest
            int tier = list.Count;

			foreach(RankUpgradeInfo info in list)
            {
                if(info.element.rankid == rankid)
                {
                    return tier;
                }
                tier--;
            }

            Debug.LogError("GetRankTierFromRankId, This should not be called! rankid: " + rankid + " tier: " + tier);

            return tier;
        }

        public string GetRankTierString(int rankid)
        {
            return ToRoman(GetRankTierFromRankId(rankid));
        }

        /// <summary>
        /// 0 or a negative number gives an empty string. Numbers above 5 log an error and also give
        /// an empty string.
        /// </summary>
        public string ToRoman(int number)
        {
            if (number < 4)
            {
                // 3 + 2 + 1
                string l = string.Empty;
                for (int i = 0; i < number; ++i)
                {
                    l += "I";
                }
                return l;
            }

            if (number == 4)
            {
                return "IV";
            }

            if (number == 5)
            {
                return "V";
            }

            Debug.LogError("Number is too big!");

            return string.Empty;
        }

        public int GetFirstRankIdFromRankLevel(RankLevel rankLevel)
        {
            // Unlike the other level lookups this key is not upper-cased, so it matches only if
            // the enum name already has the case used in nameentry. Of the matches, the first
            // entry in list order is used.
            string name = "__" + rankLevel.ToString();
            return m_rankUpgradeInfos.Find(o => o.element.nameentry == name).element.rankid;
        }
    }

}
