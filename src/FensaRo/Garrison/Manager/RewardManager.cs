/*
 * Loads every reward definition from a JSON file (optionally compressed) into one in-memory list,
 * turns each into a reward record with up to three item payouts, and starts each record as LOCKED.
 * Statuses then move in one direction per session: LoadRewardsStatus marks rewards FINISHED from
 * the profile's saved id lists and calls UnlockRewards, which promotes LOCKED rewards to PENDING
 * when the player's profile counters meet the reward's thresholds. ClaimReward turns a PENDING
 * reward into FINISHED and hands its items to the inventory. The remaining public methods are
 * filters and sorts over the same shared list, classifying each reward into an achievement or
 * quest type by which threshold fields are positive. ItemManager, ProfileManager and
 * PlayerXpManager instances are read during these steps, so they must be ready before loading and
 * unlocking.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using System.IO;
using FensaRo.Utils;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Manager
{
    /// <summary>
    /// Singleton holding the full reward table and each reward's current status; every query
    /// returns entries from the same list, so status changes are seen by all callers.
    /// </summary>
    public class RewardManager : GarrisonSingleton<RewardManager>
    {
        /// <summary>
        /// One entry per element of the loaded JSON array, kept in file order; "Find" queries
        /// return the first match in that order.
        /// </summary>
        private List<RewardData> m_rewards = new List<RewardData>();

        public List<int> RewardReceivedInCombat = new List<int>();
        public List<RewardData> RewardReceivedOutOfWorld = new List<RewardData>();

        public RewardManager() { }

        /// <summary>
        /// Assigns the shared instance before loading so it is already set while Load runs; if
        /// loading fails the shared instance is cleared again and null is returned, so callers must
        /// check the result.
        /// </summary>
        public static RewardManager Create(string path)
        {
            _this = new RewardManager();
            if (!_this.Load(path))
            {
                Debug.LogError("Failed to initialize RewardManager");
                _this = null;
                return null;
            }
            return _this;
        }

        /// <summary>
        /// Returns false instead of throwing, both when the file is missing and when reading,
        /// decompressing or parsing fails.
        /// </summary>
        bool Load(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
                return false;
            }

            try
            {
                string dataAsJson;
                // The same setting must match how the file was written: compressed bytes are
                // decompressed to JSON text, otherwise the file is read as plain text.
                if (GameSettings.Instance.UseEncryption)
                    dataAsJson = NMCompress.Decompress(File.ReadAllBytes(path));
                else
                    dataAsJson = File.ReadAllText(path);

                // Any exception from here on is caught below; rewards already added before the
                // failure stay in the list, but Create drops the whole instance in that case.
                Info_RewardElement[] infoRewards = JsonHelper.FromJson<Info_RewardElement>(dataAsJson);
                foreach (var reward in infoRewards)
                {
                    // The numeric reward type is cast directly, while group types of 9 or more all
                    // collapse to BADGEGROUP, e.g. a grouptype of 12 is stored as BADGEGROUP and 3
                    // is kept as group 3.
                    RewardInfo rewardInfo = new RewardInfo
                    {
                        element = reward,
                        rewardType = (RewardType)reward.rewardtype,
                        rewardGroupType = reward.grouptype < 9 ? (RewardGroupType)reward.grouptype : RewardGroupType.BADGEGROUP
                    };

                    // Items are resolved now through ItemManager, so the item table has to be
                    // loaded before this manager is created.
                    PopulateRewards(rewardInfo, reward);

                    RewardData rewardData = new RewardData
                    {
                        info = rewardInfo,
                        status = RewardStatus.LOCKED
                    };

                    m_rewards.Add(rewardData);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to load info_rewards.json: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the three fixed slots (b1/b1q, b2/b2q, b3/b3q) and builds between zero and three
        /// item payouts, e.g. b1=12, b1q=3, b2=0 gives a single payout of item 12 times three.
        /// </summary>
        private void PopulateRewards(RewardInfo rewardInfo, Info_RewardElement reward)
        {
            rewardInfo.rewards = new List<ItemData>();
            for (int i = 1; i <= 3; i++)
            {
                int rewardId = 0, rewardQuantity = 0;
                switch(i)
                {
                    case 1:
                        rewardId = reward.b1;
                        rewardQuantity = reward.b1q;
                        break;
                    case 2:
                        rewardId = reward.b2;
                        rewardQuantity = reward.b2q;
                        break;
                    case 3:
                        rewardId = reward.b3;
                        rewardQuantity = reward.b3q;
                        break;
                    default:
                        break;
                }
                // A slot counts only when both its id and quantity are nonzero, so an id with
                // quantity 0 is silently skipped.
                if (rewardId != 0 && rewardQuantity != 0)
                {
                    ItemInfo item = GarrisonSingleton<ItemManager>.Instance.GetItemById(rewardId);
                    // An id that ItemManager does not know is logged and left out, so the reward
                    // pays out fewer items instead of failing the load.
                    if (item == null)
                        Debug.LogWarning("ItemId: " + rewardId + " not found in ItemManager (info_itemtable.json)!");
                    else
                    {
                        ItemData itemData = new ItemData
                        {
                            info = item,
                            quantity = rewardQuantity
                        };
                        rewardInfo.rewards.Add(itemData);
                    }
                }
            }
        }

        /// <summary>
        /// Each profile string is a semicolon-separated id list; segments that are not integers are
        /// dropped by the TryParse filter, so "12;40;" yields 12 and 40 and an empty string yields
        /// no ids.
        /// </summary>
        public void LoadRewardsStatus(ProfileData profileData)
        {
            int kind;
            var dfinished = profileData.dfinished.Split(';').Where(i => int.TryParse(i, out kind)).Select(int.Parse).ToList();
            var wfinished = profileData.wfinished.Split(';').Where(i => int.TryParse(i, out kind)).Select(int.Parse).ToList();
            var otfinished = profileData.otfinished.Split(';').Where(i => int.TryParse(i, out kind)).Select(int.Parse).ToList();

            // A reward is marked FINISHED if its id appears in any of the three lists, regardless
            // of which list matches its type; statuses are only raised here, never reset.
            foreach (RewardData reward in m_rewards)
            {
                if (dfinished.Exists(o => o == reward.info.element.rewardid) ||
                    wfinished.Exists(o => o == reward.info.element.rewardid) ||
                    otfinished.Exists(o => o == reward.info.element.rewardid))
                {
                    reward.status = RewardStatus.FINISHED;
                }
            }
            // Unlocking runs after the FINISHED pass so rewards already completed are no longer
            // LOCKED and are not promoted to PENDING.
            UnlockRewards();
        }

        /// <summary>
        /// Puts every reward of the given type back to LOCKED, including FINISHED and PENDING ones;
        /// UnlockRewards has to run again before any of them can become PENDING.
        /// </summary>
        public void ResetRewardsStatus(RewardType type)
        {
            var quests = GetRewardsByType(type);
            foreach(RewardData reward in quests)
            {
                reward.status = RewardStatus.LOCKED;
            }
        }

        /// <summary>
        /// Only LOCKED rewards are examined, so FINISHED rewards stay finished and PENDING ones are
        /// not rechecked.
        /// </summary>
        public void UnlockRewards()
        {
            // Player totals are read once before the loop; the win and combat counts are read per
            // reward because they depend on each reward's combat type.
            var currentLevel = GarrisonSingleton<PlayerXpManager>.Instance.GetCurrentLevel();
            var currentGold = GarrisonSingleton<ProfileManager>.Instance.Info.data.goldgain;
            var currentPlayerWinCount = 0;
            var currentPlayerCombatCount = 0;
            var currentRuneCount = GarrisonSingleton<ProfileManager>.Instance.Info.data.rune_total;
            var currentLegendaryRuneCount = GarrisonSingleton<ProfileManager>.Instance.Info.data.rune_leg_total;
            var currentRuneUpgradeCount = GarrisonSingleton<ProfileManager>.Instance.Info.data.rune_upg_total;
            var currentUniqueRuneCount = GarrisonSingleton<ProfileManager>.Instance.Info.data.rune_id_total;
            var currentQmCount = GarrisonSingleton<ProfileManager>.Instance.Info.data.qmtotal;
            var currentPvpCount = GarrisonSingleton<ProfileManager>.Instance.Info.data.pvptotal;

            List<RewardData> lockedRewards = GetRewardsByStatus(RewardStatus.LOCKED);

            foreach (RewardData reward in lockedRewards)
            {
                // The combat type comes from whichever win/total fields the reward sets, and the
                // reward type is passed along so the profile can count per reward type.
                currentPlayerWinCount = GarrisonSingleton<ProfileManager>.Instance.GetPlayerWinCountByCombatType(GetRewardTargetCombatType(reward.info), reward.info.rewardType);
                currentPlayerCombatCount = GarrisonSingleton<ProfileManager>.Instance.GetPlayerCombatCountByCombatType(GetRewardTargetCombatType(reward.info), reward.info.rewardType);
                // One-time rewards with no recognized achievement type, and daily or weekly
                // rewards with no recognized quest type, are never unlocked here; other reward
                // types such as daily login go on to the threshold check.
                if ((((reward.info.rewardType == RewardType.OneTimeReward && GetAchievementType(reward.info) == AchievementType.NA))
                    || ((reward.info.rewardType == RewardType.DailyReward || reward.info.rewardType == RewardType.WeeklyReward) && GetQuestType(reward.info) == QuestType.NA)))
                {
                    continue;
                }

                // The account-binding reward bypasses the counter checks: it becomes PENDING only
                // when the saved AuthType is "Facebook", and otherwise stays LOCKED.
                if (GetAchievementType(reward.info) == AchievementType.ACCOUNTBIND)
                {
                    SaveData save = SaveLoad.Load();
                    if (save.GetValue("AuthType") == "Facebook")
                    {
                        reward.status = RewardStatus.PENDING;
                    }
                    continue;
                }

                // Every threshold is a minimum, so fields left at 0 always pass; e.g. reach_lvl 10
                // with every other field 0 unlocks once the player reaches level 10. A reward with
                // a positive friend, guild, siege token or chest-open field never passes this
                // check.
                if (currentLevel >= reward.info.element.reach_lvl &&
                    currentGold >= reward.info.element.gold_coll &&
                    currentPlayerWinCount >= GetRewardTargetWinCount(reward.info) &&
                    currentPlayerCombatCount >= GetRewardTargetCombatCount(reward.info) &&
                    currentRuneCount >= reward.info.element.rune_total &&
                    currentLegendaryRuneCount >= reward.info.element.rune_leg_total &&
                    currentRuneUpgradeCount >= reward.info.element.rune_upg_total &&
                    currentUniqueRuneCount >= reward.info.element.rune_id_total &&
                    reward.info.element.friend_total <= 0 &&
                    reward.info.element.guild_p_total <= 0 &&
                    reward.info.element.pvpweekly_rmtoken <= 0 &&
                    reward.info.element.chest_open_total <= 0 &&
                    reward.info.element.guild_p_total <= 0 &&
                    currentQmCount >= reward.info.element.qm_total &&
                    currentPvpCount >= reward.info.element.pvp_total)
                {
                    reward.status = RewardStatus.PENDING;
                }
            }
        }

        /// <summary>
        /// Checks the field pairs in a fixed order and returns the first one with a nonzero win or
        /// total, or NA when none is set.
        /// </summary>
        public CombatType GetRewardTargetCombatType(RewardInfo reward)
        {
            if (reward.element.pvp_win != 0 || reward.element.pvp_total != 0)
                return CombatType.PVP;
            else if (reward.element.qm_win != 0 || reward.element.qm_total != 0)
                return CombatType.QUICKMATCH;
            else if (reward.element.ranked_win != 0 || reward.element.ranked_total != 0)
                return CombatType.PVP;
            return CombatType.NA;
        }

        /// <summary>
        /// Sums all three win thresholds, e.g. pvp_win 5 with the others 0 gives 5; a reward
        /// normally sets only one of them.
        /// </summary>
        public int GetRewardTargetWinCount(RewardInfo reward)
        {
            return reward.element.pvp_win + reward.element.qm_win + reward.element.ranked_win;
        }

        /// <summary>
        /// Sums all three combat-count thresholds in the same way as the win count.
        /// </summary>
        public int GetRewardTargetCombatCount(RewardInfo reward)
        {
            return reward.element.pvp_total + reward.element.qm_total + reward.element.ranked_total;
        }
        #region Interface methods

        /// <summary>
        /// Unknown ids and rewards not in PENDING are ignored with a warning, so a second claim of
        /// the same reward grants nothing.
        /// </summary>
        public void ClaimReward(int rewardId)
        {
            RewardData reward = GetRewardById(rewardId);
            if (reward == null || reward.status != RewardStatus.PENDING)
            {
                Debug.LogWarning("Unable to find reward id: " + rewardId + ", or its status is not PENDING");
                return;
            }

            // Status is set to FINISHED before the items are handed out, and every payout built at
            // load time is added with its stored quantity.
            reward.status = RewardStatus.FINISHED;
            foreach (ItemData itemData in reward.info.rewards)
            {
                GarrisonSingleton<InventoryManager>.Instance.AddItem(itemData.info, itemData.quantity);
            }
        }

        /// <summary>
        /// Get all Reward (quest or achievement)
        /// </summary>
        /// <returns>Return a list of Reward (quest or achievement) that can be used to create the UI Element</returns>
        public List<RewardData> GetRewards()
        {
            // Returns the manager's own list, not a copy, so changes a caller makes to it change
            // the manager's data.
            return m_rewards;
        }

        /// <summary>
        /// Get Reward by ID
        /// </summary>
        /// <param name="rewardId">The id of the Reward</param>
        /// <returns>Returns the related Reward or null if no Reward has this id</returns>
        public RewardData GetRewardById(int rewardId)
        {
            return m_rewards.Find((o) => o.info.element.rewardid == rewardId);
        }

        /// <summary>
        /// Get all Reward information by type
        /// </summary>
        /// <param name="type"></param>
        /// <returns>Returns the list of the Reward info with the specified type</returns>
        public List<RewardData> GetRewardsByType(RewardType type)
        {
            return m_rewards.FindAll((o) => o.info.rewardType == type);
        }

        /// <summary>
        /// Get all Reward information by status
        /// </summary>
        /// <param name="status">The status of the Reward</param>
        /// <returns>Returns the list of the Reward info with the specified status</returns>
        public List<RewardData> GetRewardsByStatus(RewardStatus status)
        {
            return m_rewards.FindAll((o) => o.status == status);
        }

        /// <summary>
        /// Get all Reward information by type and status
        /// </summary>
        /// <param name="type">The type of the Reward</param>
        /// <param name="status">The status of the Reward</param>
        /// <returns>Returns the list of the Reward info with the specified type and status</returns>
        public List<RewardData> GetRewardsByTypeAndStatus(RewardType type, RewardStatus status)
        {
            return m_rewards.FindAll((o) => o.info.rewardType == type && o.status == status);
        }

        /// <summary>
        /// Get Daily Reward information by weekDay
        /// </summary>
        /// <param name="weekDay">ref Enum RewardGroupType</param>
        /// <returns>Returns Daily Reward info with the specified weekDay</returns>
        public RewardData GetDailyReward(int weekDay)
        {
            // Compares the stored group type as an integer, so weekDay must use the same numbering
            // as the JSON grouptype values.
            return m_rewards.Find((o) => o.info.rewardType == RewardType.DailyLogin && (int)o.info.rewardGroupType == weekDay);
        }

        /// <summary>
        /// Get Reward by skillItemID
        /// </summary>
        /// <param name="skillItemID"></param>
        /// <returns>Returns skill Reward info with the specified skillItemID</returns>
        public RewardData GetRewardBySkillItemID(int skillItemID)
        {
            // Matches only the first item slot and returns the first such reward in load order, or
            // null.
            return m_rewards.Find(x => x.info.element.b1 == skillItemID);
        }

        public RewardData GetLevelRewardByLevel(int playerLevel)
        {
            // Level rewards are told apart from other one-time level thresholds only by the name
            // prefix; the match must equal the level exactly.
            return m_rewards.Find(x => x.info.rewardType == RewardType.OneTimeReward && x.info.element.reach_lvl == playerLevel && x.info.element.name.StartsWith("__UPGRADEREWARDS"));
        }

        /// <summary>
        /// Get List of Daily Quest Reward
        /// </summary>
        /// <returns>Returns list of Daily Quest Reward</returns>
        public List<RewardData> GetDailyQuests()
        {
            return m_rewards.FindAll(x => x.info.rewardType == RewardType.DailyReward);
        }

        /// <summary>
        /// Get List of Weekly Quest Reward
        /// </summary>
        /// <returns>Returns list of Weekly Quest Reward</returns>
        public List<RewardData> GetWeeklyQuests()
        {
            return m_rewards.FindAll(x => x.info.rewardType == RewardType.WeeklyReward);
        }

        /// <summary>
        /// Get List of Achievements
        /// </summary>
        /// <returns>Returns list of Achievements</returns>
        public List<RewardData> GetAchievements()
        {
            // A one-time reward is left out only when its first item is known and is a Trophy; if
            // ItemManager does not know the id, the null-conditional yields null, which differs
            // from Trophy, so the reward is included.
            return m_rewards.FindAll(x => x.info.rewardType == RewardType.OneTimeReward && GarrisonSingleton<ItemManager>.Instance.GetItemById(x.info.element.b1)?.itemType != MySqlSerialization.ItemType.Trophy);
        }

        /// <summary>
        /// Get List of Pending Quests
        /// </summary>
        /// <returns>Returns list of Pending Quests</returns>
        public List<RewardData> GetPendingQuests()
        {
            return m_rewards.FindAll(x => (x.info.rewardType == RewardType.DailyReward || x.info.rewardType == RewardType.WeeklyReward) && x.status == RewardStatus.PENDING);
        }

        /// <summary>
        /// Get List of Pending Daily Quests
        /// </summary>
        /// <returns>Returns list of Pending Daily Quests</returns>
        public List<RewardData> GetPendingDailyQuests()
        {
            return m_rewards.FindAll(x => x.info.rewardType == RewardType.DailyReward && x.status == RewardStatus.PENDING);
        }

        /// <summary>
        /// Get List of Pending Weekly Quests
        /// </summary>
        /// <returns>Returns list of Pending Weekly Quests</returns>
        public List<RewardData> GetPendingWeeklyQuests()
        {
            return m_rewards.FindAll(x => x.info.rewardType == RewardType.WeeklyReward && x.status == RewardStatus.PENDING);
        }

        /// <summary>
        /// Get List of Pending Achievements
        /// </summary>
        /// <returns>Returns list of Pending Achievements</returns>
        public List<RewardData> GetPendingAchievements()
        {
            // Same filter as GetAchievements, further limited to PENDING rewards.
            return m_rewards.FindAll(x => x.info.rewardType == RewardType.OneTimeReward && GarrisonSingleton<ItemManager>.Instance.GetItemById(x.info.element.b1)?.itemType != MySqlSerialization.ItemType.Trophy && x.status == RewardStatus.PENDING);
        }

        /// <summary>
        /// Get List of Achievements by type
        /// </summary>
        /// <param name="type">Achievement Type</param>
        /// <returns>Returns list of Achievements</returns>
        public List<RewardData> GetAchievementsByType(AchievementType type)
        {
            List<RewardData> rewards = GetAchievements();
            if (rewards == null)
                return null;

            // Each achievement is classified by GetAchievementType, so one reward belongs to
            // exactly one type.
            List<RewardData> filteredRewards = rewards.FindAll(x => GetAchievementType(x.info) == type);

            // Sorted ascending by target number, e.g. level targets 5, 10, 20 come out in that
            // order; List.Sort is not stable, so entries with equal targets may come out in any
            // order.
            filteredRewards.Sort(
                delegate (RewardData x, RewardData y)
                {
                    return GetAchievementTargetNumber(x.info).CompareTo(GetAchievementTargetNumber(y.info));
                }
            );

            return filteredRewards;
        }

        /// <summary>
        /// Get List of Pending Achievements by type
        /// </summary>
        /// <param name="type">Achievement Type</param>
        /// <returns>Returns list of Achievements</returns>
        public List<RewardData> GetPendingAchievementsByType(AchievementType type)
        {
            List<RewardData> rewards = GetAchievementsByType(type);
            if (rewards == null)
                return null;

            // Keeps only PENDING entries of the already type-filtered and sorted list.
            List<RewardData> filteredRewards = rewards.FindAll(x => x.status == RewardStatus.PENDING && GetAchievementType(x.info) == type);

            filteredRewards.Sort(
                delegate (RewardData x, RewardData y)
                {
                    return GetAchievementTargetNumber(x.info).CompareTo(GetAchievementTargetNumber(y.info));
                }
            );

            return filteredRewards;
        }
        /// <summary>
        /// Get AchievementType by RewardInfo
        /// </summary>
        /// <param name="info">Info about the reward</param>
        /// <returns>Returns the AchievementType</returns>
        public AchievementType GetAchievementType(RewardInfo info)
        {
            AchievementType type = AchievementType.NA;
            if (info.element.reach_lvl > 0)
            {
                type = AchievementType.LEVEL;
            }
            else if (info.element.gold_coll > 0)
            {
                type = AchievementType.GOLDCOLLECTION;
            }
            else if (GetRewardTargetWinCount(info) > 0)
            {
                if (info.element.pvp_win > 0)
                {
                    type = AchievementType.PVPWIN;
                }
                else if (info.element.qm_win > 0)
                {
                    type = AchievementType.QMWIN;
                }
                else if (info.element.ranked_win > 0)
                {
                    type = AchievementType.RMWIN;
                }
            }
            else if (GetRewardTargetCombatCount(info) > 0)
            {
                if (info.element.pvp_total > 0)
                {
                    type = AchievementType.PVPCOMBAT;
                }
                else if (info.element.qm_total > 0)
                {
                    type = AchievementType.QMCOMBAT;
                }
                else if (info.element.ranked_total > 0)
                {
                    type = AchievementType.RMCOMBAT;
                }
            }
            else if (info.element.rune_comb_total > 0)
            {
                type = AchievementType.RUNECOLLECTION;
            }
            else if (info.element.rune_id_total > 0)
            {
                type = AchievementType.RUNEIDTOTAL;
            }
            else if (info.element.rune_leg_total > 0)
            {
                type = AchievementType.RUNELEGCOLLECTION;
            }
            else if (info.element.rune_upg_total > 0)
            {
                type = AchievementType.RUNEUPGTOTAL;
            }
            else if (info.element.weekly_total > 0)
            {
                type = AchievementType.WEEKLYTOTAL;
            }
            else if (info.element.friend_total > 0)
            {
                type = AchievementType.FRIENDTOTAL;
            }
            else if (info.element.pvpweekly_rmtoken > 0)
            {
                type = AchievementType.PVPWEEKLY_RMTOKEN;
            }
            else if (info.element.guild_p_total > 0)
            {
                type = AchievementType.GUILD_P_TOTAL;
            }
            else if (info.element.chest_open_total > 0)
            {
                type = AchievementType.CHESTOPENTOTAL;
            }
            else if (info.element.rewardid == 244)
            {
                type = AchievementType.ACCOUNTBIND;
            }

            return type;
        }

        /// <summary>
        /// Gives the single number used to sort achievements: level above 1, else gold, else summed
        /// wins, else summed combat counts; rune, friend and other types all yield 0, as does a
        /// reach_lvl of exactly 1 with nothing else set.
        /// </summary>
        int GetAchievementTargetNumber(RewardInfo info)
        {
            if (info.element.reach_lvl > 1)
            {
                return info.element.reach_lvl;
            }
            else if (info.element.gold_coll > 0)
            {
                return info.element.gold_coll;
            }
            else if (GetRewardTargetWinCount(info) > 0)
            {
                return GetRewardTargetWinCount(info);
            }
            else if (GetRewardTargetCombatCount(info) > 0)
            {
                return GetRewardTargetCombatCount(info);
            }
            return 0;
        }

        /// <summary>
        /// Same pattern as GetAchievementsByType, restricted to daily quests and ordered by
        /// GetQuestTargetNumber.
        /// </summary>
        public List<RewardData> GetDailyQuestsByType(QuestType type)
        {
            List<RewardData> rewards = GetDailyQuests();
            if (rewards == null)
                return null;

            List<RewardData> filteredRewards = rewards.FindAll(x => GetQuestType(x.info) == type);

            filteredRewards.Sort(
                delegate (RewardData x, RewardData y)
                {
                    return GetQuestTargetNumber(x.info).CompareTo(GetQuestTargetNumber(y.info));
                }
            );

            return filteredRewards;
        }

        /// <summary>
        /// Weekly counterpart of GetDailyQuestsByType, with the same filtering and ascending sort.
        /// </summary>
        public List<RewardData> GetWeeklyQuestsByType(QuestType type)
        {
            List<RewardData> rewards = GetWeeklyQuests();
            if (rewards == null)
                return null;

            List<RewardData> filteredRewards = rewards.FindAll(x => GetQuestType(x.info) == type);

            filteredRewards.Sort(
                delegate (RewardData x, RewardData y)
                {
                    return GetQuestTargetNumber(x.info).CompareTo(GetQuestTargetNumber(y.info));
                }
            );

            return filteredRewards;
        }

        /// <summary>
        /// Get QuestType by RewardInfo
        /// </summary>
        /// <param name="info">Info about the reward</param>
        /// <returns>Returns the QuestType</returns>
        public QuestType GetQuestType(RewardInfo info)
        {
            QuestType type = QuestType.NA;

            if (info.element.pvp_win > 0)
            {
                type = info.rewardType == RewardType.DailyReward ? QuestType.DAILY_PVPWIN : info.rewardType == RewardType.WeeklyReward ? QuestType.WEEKLY_PVPTOTAL : QuestType.NA;
            }
            else if (info.element.pvp_total > 0)
            {
                type = info.rewardType == RewardType.DailyReward ? QuestType.DAILY_PVPCOMBAT : info.rewardType == RewardType.WeeklyReward ? QuestType.WEEKLY_PVPCOMBAT : QuestType.NA;
            }
            else if (info.element.qm_win > 0)
            {
                type = info.rewardType == RewardType.DailyReward ? QuestType.DAILY_QMWIN : info.rewardType == RewardType.WeeklyReward ? QuestType.WEEKLY_QMWIN : QuestType.NA;
            }
            else if (info.element.qm_total > 0)
            {
                type = info.rewardType == RewardType.DailyReward ? QuestType.DAILY_QMCOMBAT : info.rewardType == RewardType.WeeklyReward ? QuestType.WEEKLY_QMCOMBAT : QuestType.NA;
            }
            else if (info.element.ranked_win > 0)
            {
                type = info.rewardType == RewardType.DailyReward ? QuestType.DAILY_ASSAULTWIN : info.rewardType == RewardType.WeeklyReward ? QuestType.WEEKLY_ASSAULTTOTAL : QuestType.NA;
            }
            else if (info.element.ranked_total > 0)
            {
                type = info.rewardType == RewardType.DailyReward ? QuestType.DAILY_ASSAULTCOMBAT : info.rewardType == RewardType.WeeklyReward ? QuestType.WEEKLY_ASSAULTCOMBAT : QuestType.NA;
            }
            return type;
        }

        /// <summary>
        /// Wins take precedence over combat counts, e.g. pvp_win 3 and pvp_total 10 sorts by 3.
        /// </summary>
        int GetQuestTargetNumber(RewardInfo info)
        {
            if (GetRewardTargetWinCount(info) > 0)
            {
                return GetRewardTargetWinCount(info);
            }
            else if (GetRewardTargetCombatCount(info) > 0)
            {
                return GetRewardTargetCombatCount(info);
            }
            return 0;
        }

        /// <summary>
        /// Get Siege Reward Rank by Player current pvpweekly_rmtoken
        /// </summary>
        /// <param name="token">Current pvpweekly_rmtoken</param>
        /// <returns>Returns the closest rank based on token value</returns>
        public RewardData GetSiegeRankFromToken(int token)
        {
            int closestToken = 0;
            RewardData reward = null;
            foreach (RewardData data in m_rewards)
            {
                if (data.info.element.pvpweekly_rmtoken <= token && data.info.element.pvpweekly_rmtoken > closestToken)
                {
                    closestToken = data.info.element.pvpweekly_rmtoken;
                    reward = data;
                }
            }
            return reward;
        }

        /// <summary>
        /// Get Next Siege Reward Rank by Player current pvpweekly_rmtoken
        /// </summary>
        /// <param name="token">Current pvpweekly_rmtoken</param>
        /// <returns>Returns the closest next rank based on token value</returns>
        public RewardData GetNextSiegeRankFromToken(int token)
        {
            int closestToken = 10000;
            RewardData reward = null;

            foreach (RewardData data in m_rewards)
            {
                if (data.info.element.pvpweekly_rmtoken > token && data.info.element.pvpweekly_rmtoken < closestToken)
                {
                    closestToken = data.info.element.pvpweekly_rmtoken;
                    reward = data;
                }
            }
            return reward;
        }

        /// <summary>
        /// Get List of Sorted All Siege Rank Rewards
        /// </summary>
        /// <returns>Returns list of Sorted All Siege Rank Rewards</returns>
        public List<RewardData> GetSortedAllSiegeRankRewards()
        {
            // Only rewards with a positive siege token threshold are kept, ordered from lowest to
            // highest threshold.
            List<RewardData> sortedList = m_rewards.FindAll(x => x.info.element.pvpweekly_rmtoken > 0);
            sortedList.Sort((RewardData x, RewardData y) => x.info.element.pvpweekly_rmtoken.CompareTo(y.info.element.pvpweekly_rmtoken));

            return sortedList;
        }

        /// <summary>
        /// Check whether a LootID belongs to a Siege Rank Reward
        /// </summary>
        /// <returns>Returns result</returns>
        public bool IsLootFromSiegeMode(int lootID)
        {
            // Checks only the first item slot of the siege rank rewards.
            return GetSortedAllSiegeRankRewards().Find(x => x.info.element.b1 == lootID) != null; ;
        }
    }
    #endregion
}
