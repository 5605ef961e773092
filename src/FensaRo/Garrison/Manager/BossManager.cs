/*
 * Loads per-role boss stat rows and boss level rewards from data files and turns them into leveled
 * boss troops. Create builds the singleton and loads the stat table, returning null if that fails.
 * LoadBossRewards is a separate call and must run before the reward lookups. CreateBossData builds
 * a level-1 troop through the troop, skill and inventory managers. It then scales the troop's
 * stats by the multipliers in the stat row for its role and level, and levels above a role's last
 * row use that last row.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Login;
using FensaRo.Utils;

namespace FensaRo.Garrison.Manager
{
    public class BossManager : GarrisonSingleton<BossManager>
    {
        /// <summary>
        /// Stat rows grouped by role in file order; GetBossState treats the last row of each list
        /// as the highest level.
        /// </summary>
        private Dictionary<int, List<Info_BossState>> bossStatsTable;
        private List<Info_BossReward> bossRewards;
        private BossMode_Data myData;

        public BossManager()
        {
            bossStatsTable = new Dictionary<int, List<Info_BossState>>();
            bossRewards = new List<Info_BossReward>();
        }

        public BossMode_Data MyData { get { return myData; } set { myData = value; } }

        /// <summary>
        /// Factory method creates a new BossManager and loads all necessary data
        /// </summary>
        /// <returns>Returns the new instance of BossManager or NULL if Initialization was not successful</returns>
        public static BossManager Create(string path)
        {
            // The static instance is assigned before loading and cleared again on failure, so a
            // failed Create leaves the singleton null.
            _this = new BossManager();
            if (!_this.Load(path))
            {
                Debug.LogError("Failed to initialize BossManager");
                _this = null;
                return null;
            }
            return _this;
        }

        /// <summary>
        /// Load a Json Array in Squip format containing all the boss states
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <returns>true if json file was loaded successfully, false otherwise</returns>
        private bool Load(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
                return false;
            }
            try
            {
                // With encryption on, the file is read as bytes and decompressed to text;
                // otherwise it is read as plain text.
                var data = GameSettings.Instance.UseEncryption ?
                    NMCompress.Decompress(File.ReadAllBytes(path)) : File.ReadAllText(path);

                var json = JsonHelper.FromJson<Info_BossState>(data);

                foreach (Info_BossState skill in json)
                {
                    // The first row for a role starts its list, and later rows with the same role
                    // append in file order.
                    if (!bossStatsTable.ContainsKey(skill.role))
                    {
                        bossStatsTable.Add(skill.role, new List<Info_BossState>());
                    }
                    bossStatsTable[skill.role].Add(skill);
                }
            }
            catch (System.Exception e)
            {
                // Any read, decompression or parse error is logged and reported as false, but rows
                // added before the error stay in the table.
                Debug.LogError("Failed to load info_bossstate.json: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the whole reward list; unlike Load it has no try/catch, so a read or parse
        /// error reaches the caller.
        /// </summary>
        public bool LoadBossRewards(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
                return false;
            }
            var data = GameSettings.Instance.UseEncryption ?
                    NMCompress.Decompress(File.ReadAllBytes(path)) : File.ReadAllText(path);
            var json = JsonHelper.FromJson<Info_BossReward>(data);
            bossRewards = new List<Info_BossReward>(json);
            return true;
        }

        public Info_BossState GetBossState(int role, int level)
        {
            if (bossStatsTable.ContainsKey(role))
            {
                // Example: if a role's last row has lvl 50, a request for level 80 returns that
                // row, while a level of 50 or below with no exact row makes Find return null.
                if (level > bossStatsTable[role][bossStatsTable[role].Count - 1].lvl)
                {
                    return bossStatsTable[role][bossStatsTable[role].Count - 1];
                }
                return bossStatsTable[role].Find
                    (o => o.lvl == level);
            }
            // An unknown role gives null.
            return null;
        }

        public List<LootSetInfo> GetBossRewardInfoFromLevel(int bossLevel)
        {
            List<LootSetInfo> allLootSetInfos = null;
            // Takes the first reward row whose bosslvl matches, and its lockboxid selects the loot
            // table whose loot sets are returned.
            Info_BossReward bossReward = bossRewards.Find(o => o.bosslvl == bossLevel);
            if (bossReward == null)
            {
                Debug.LogError("Boss Level has no rewards! bossLevel : " + bossLevel);
                return null;
            }
            LootTableInfo lootTable = LootTableManager.Instance.GetLootTableFromID(bossReward.lockboxid);
            allLootSetInfos = LootTableManager.Instance.GetAllLootSetFromLootTable(lootTable);
            return allLootSetInfos;
        }

        public bool DoesLevelHaveReward(int levelToCheck)
        {
            //Quick pass so we don't have to iterate the entire list
            //This will work as long as the rewards stay in order.
            foreach (Info_BossReward bossLevel in bossRewards)
            {
                // Relies on bossRewards sorted by ascending bosslvl: with levels 5, 10 and 15 and
                // a check for 7, the loop stops at 10 and returns false.
                if (bossLevel.bosslvl == levelToCheck)
                {
                    return true;
                }
                else if (bossLevel.bosslvl > levelToCheck) //this boss doesn't have this level, and all others after won't
                {
                    return false; 
                }
            }
            return false;
        }


        //returns the boss at the level provided
        public TroopItem CreateBossData(ItemIDRef id, int level)
        {
            // The base troop and the standard skill are always fetched at level 1, and the
            // requested level is applied only through the stat multipliers below.
            TroopInfo bossTryInfo = GarrisonSingleton<TroopsManager>.Instance.GetTroopByTypeAndLevel(id, 1);
            SkillIDRef.Skills bossSkills = SkillIDRef.SkillPrimaryKey[id];
            Info_Skill bossSkill = GarrisonSingleton<SkillManager>.Instance.GetInfo_SkillByIdAndLevel(bossSkills.Standard, 1);
            TroopData bossTroopData = new TroopData()
            { itemid = (int)bossTryInfo.troopType, lvl = 1, frags = string.Empty, runes = string.Empty, skills = bossSkills.Standard.ToString() };
            // Clamped into 1..100 before the stat lookup, so 0 becomes 1 and 150 becomes 100;
            // levels above a role's top row still fall back to that row.
            level = Mathf.Clamp(level, 1, 100);
            TroopItem bossData = GarrisonSingleton<InventoryManager>.Instance.CreateTroopItem(bossTroopData, false);
            // Primary and secondary skills are appended to the skill list after whatever
            // CreateTroopItem put there.
            bossData.skills.Add(GarrisonSingleton<SkillManager>.Instance.GetSkillByIdKey(bossSkills.Primary));
            bossData.skills.Add(GarrisonSingleton<SkillManager>.Instance.GetSkillByIdKey(bossSkills.Secondary));
            //sets boss Data & stats based on level requested:
            Info_BossState bossBasedOnLevel = GetBossState(bossData.troopInfo.element.role, level);
            // Integer stats are multiplied and truncated: atk 101 with a 1.5 multiplier gives 151,
            // since 151.5 is cut to 151.
            bossData.troopInfo.element.atk = (int)(bossData.troopInfo.element.atk * bossBasedOnLevel.atk);
            bossData.troopInfo.element.def = (int)(bossData.troopInfo.element.def * bossBasedOnLevel.def);
            bossData.troopInfo.element.critchance *= bossBasedOnLevel.critchance;
            bossData.troopInfo.element.critdmgpct *= bossBasedOnLevel.critdmgpct;
            bossData.troopInfo.element.speed *= bossBasedOnLevel.speed;
            bossData.troopInfo.element.healing *= bossBasedOnLevel.healing;
            // hitspeed is divided rather than multiplied, so a multiplier of 2 halves the value.
            bossData.troopInfo.element.hitspeed /= bossBasedOnLevel.hitspeed;
            bossData.troopInfo.element.bodyrange *= bossBasedOnLevel.bodyrange;
            bossData.troopInfo.element.hp = (int)(bossData.troopInfo.element.hp * bossBasedOnLevel.hp);
            bossData.troopInfo.element.viewrange *= bossBasedOnLevel.viewrange;
            // Records the clamped level, not the value passed in.
            bossData.level = level;
            return bossData;
        }
    }
}
