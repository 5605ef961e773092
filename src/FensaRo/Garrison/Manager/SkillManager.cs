/*
 * Loads skill rows from a JSON file, which is decompressed first when GameSettings.UseEncryption
 * is set, into SkillInfo objects and answers lookups over them. Create builds the instance and
 * runs Load, which converts each row's numeric codes to enums, resolves its buff and debuff ids
 * through BuffManager at the row's own level, and records which skill_ids are standard skills in
 * the shared static StandardSkillIds list. The lookups are linear scans over the loaded lists.
 * CheckSkillsToUnlock links this data with InventoryManager, ItemManager and RewardManager and
 * asks the server to grant the skill rewards that a troop has reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.LanvoFen;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;

namespace FensaRo.Garrison.Manager
{
	public class SkillManager : GarrisonSingleton<SkillManager>
	{
		/// <summary>
		/// Holds the Standard id key of each listed item's SkillPrimaryKey entry. Load compares
		/// these keys with each row's id_key_skill and stores the matching skill_id in
		/// StandardSkillIds.
		/// </summary>
		public static List<int> StandardSkillsKeys = new List<int>
		{
			SkillIDRef.SkillPrimaryKey[ItemIDRef.AEGIS].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.BANDIT].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.CLERIC].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.DEFENSETOWER].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.DIVINER].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.FOOTSOLDIER].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.AUTOTITAN].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.GLADIATOR].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.MARAUDER].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.MARKSMAN].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.MIREFIEND].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.STORM].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.ASSASSIN].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.SCRAMBLE].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.THRUM].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.BEACON].Standard,
			SkillIDRef.SkillPrimaryKey[ItemIDRef.DARKWITCH].Standard,
		};

		/// <summary>
		/// Static and filled only by Load, so IsStandardSkill returns false for every id until a
		/// load has run.
		/// </summary>
		public static List<int> StandardSkillIds = new List<int>();

		private List<SkillInfo> m_skillList = new List<SkillInfo>();
		private List<Info_Skill> m_infoSkillList = new List<Info_Skill>();

		public SkillManager()
		{
		}

		public static bool IsStandardSkill(int skillId)
		{
			return StandardSkillIds.Contains(skillId);
		}

		public static SkillManager Create(string path)
		{
			// The instance is stored before loading and cleared again if Load fails, so on failure
			// Create returns null and no half-loaded manager stays assigned.
			_this = new SkillManager();

			if (!_this.Load(path))
			{
				Debug.LogError("Failed to initialize SkillManager");
				_this = null;
				return null;
			}

			return _this;
		}

		private bool Load(string path)
		{
			if (!System.IO.File.Exists(path))
			{
				Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
				return false;
			}

			try
			{
				string data = GameSettings.Instance.UseEncryption ? FensaRo.Utils.NMCompress.Decompress(System.IO.File.ReadAllBytes(path)) : System.IO.File.ReadAllText(path);
				Info_Skill[] skills = JsonHelper.FromJson<Info_Skill>(data);
				// The static list is cleared here, inside the try. If a row throws after this
				// point, the ids from earlier rows stay in the list while Create still returns
				// null.
				StandardSkillIds.Clear();

				foreach (var skill in skills)
				{
					SkillInfo skillInfo = new SkillInfo()
					{
						element = skill,
						aoeStyle = (SkillAoeType)skill.aoe_style,
						attackTarget = (SkillTargetType)skill.attack_target,
						selectTarget = (SkillTargetType)skill.select_target,
						type = (SkillType)skill.skill_type,
						releaseCenter = (SkillReleaseType)skill.release_center,
						buffList = new List<BuffInfo>(),
						debuffList = new List<BuffInfo>(),
					};

					// Rows whose id_key_skill matches a standard key add their skill_id. Several
					// levels of one skill can add the same id more than once, which Contains in
					// IsStandardSkill tolerates.
					if (StandardSkillsKeys.Contains(skill.id_key_skill))
						StandardSkillIds.Add(skill.skill_id);

					// Needs BuffManager.Instance to already hold loaded buff data. Any exception
					// from it ends the whole load through the catch below.
					LoadBuffList(skillInfo, skill);
					m_skillList.Add(skillInfo);
					m_infoSkillList.Add(skill);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("Failed to load info_skill.json: " + ex.Message);
				return false;
			}

			return true;
		}

		private void LoadBuffList(SkillInfo skillInfo, Info_Skill skill)
		{
			int num;

			//Buffs
			var buffIds = skill.buff_id.Split(';').Where(i => int.TryParse(i, out num)).Select(int.Parse).ToList();
			foreach (var buffId in buffIds)
			{
				// A buff is looked up at the skill row's own skill_level. An id with no entry at
				// that level is logged and left out, and the skill is still kept.
				BuffInfo buff = BuffManager.Instance.GetBuffByIdAndLevel(buffId, skill.skill_level);
				if (buff == null)
				{
					Debug.LogWarning("BuffId: " + buffId + ", Level: " + skill.skill_level + " not found in BuffManager (info_bufflist.json)!");
				}
				else
				{
					skillInfo.buffList.Add(buff);
				}
			}

			//Debuffs
			var debuffIds = skill.debuff_id.Split(';').Where(i => int.TryParse(i, out num)).Select(int.Parse).ToList();
			foreach (var debuffId in debuffIds)
			{
				BuffInfo debuff = BuffManager.Instance.GetBuffByIdAndLevel(debuffId, skill.skill_level);
				if (debuff == null)
				{
					Debug.LogWarning("DebuffId: " + debuffId + ", Level: " + skill.skill_level + " not found in BuffManager (info_bufflist.json)!");
				}
				else
				{
					skillInfo.debuffList.Add(debuff);
				}
			}
		}

		public Info_Skill GetInfo_SkillByIdAndLevel(int id, int level)
		{
			// Returns the first row matching both id and level, or null, because List.Find returns
			// the default value when nothing matches.
			return m_infoSkillList.Find(o => o.skill_id == id && o.skill_level == level);
		}

		public List<SkillInfo> GetSkillList()
		{
			// Returns the live internal list, so a caller that changes it changes what every
			// lookup sees.
			return m_skillList;
		}

		public SkillInfo GetSkillByIdKey(int idKey)
		{
			// Returns the first SkillInfo with this id key, or null if none matches.
			return m_skillList.Find(o => o.element.id_key_skill == idKey);
		}

		public SkillInfo GetSkillById(int id)
		{
			return m_skillList.Find(o => o.element.skill_id == id);
		}

		public SkillInfo GetSkillByIdAndLevel(int id, int level)
		{
			return m_skillList.Find(o => o.element.skill_id == id && o.element.skill_level == level);
		}

		public SkillInfo GetSkillByName(string name)
		{
			return m_skillList.Find(o => o.element.skill_name == name);
		}

		public List<SkillInfo> GetSkillsByType(SkillType type)
		{
			return m_skillList.FindAll(o => o.type == type);
		}

		public List<SkillInfo> GetSkillsByLevel(int level)
		{
			return m_skillList.FindAll(o => o.element.skill_level == level);
		}

		public List<SkillInfo> GetSkillsByItemID(int itemID, int level = 1)
		{
			// Defaults to level 1. FindAll returns a new list, so a caller can sort it without
			// reordering m_skillList.
			return m_skillList.FindAll(x => x.element.itemid == itemID && x.element.skill_level == level);
		}

		public SkillInfo GetSkillBySkillItemID(int skillItemID)
		{
			ItemInfo itemInfo = ItemManager.Instance.GetItemById(skillItemID);
			if (itemInfo == null)
				return null;

			// iteminfo is parsed with int.Parse, so text that is not numeric throws
			// FormatException here. CheckSkillsToUnlock uses TryParse instead and skips such
			// items.
			SkillInfo skillInfo = GetSkillByIdKey(int.Parse(itemInfo.element.iteminfo));
			return skillInfo;
		}

		public List<SkillInfo> GetDefaultSkillsByItemID(int itemID)
		{
			var skills = GetSkillsByItemID(itemID, 1);
			// Ordering by skill_id makes the pick repeatable. For example, level-1 skills with ids
			// 305, 301 and 310 give [301, 305].
			skills.Sort((x, y) => x.element.skill_id.CompareTo(y.element.skill_id));

			if (skills.Count >= 2)
				return new List<SkillInfo> { skills[0], skills[1] };

			if (skills.Count == 1)
				return new List<SkillInfo> { skills[0] };

			return new List<SkillInfo>();
		}

		public void SortSkillsByUnlockLevel(List<SkillInfo> targetSkillList)
		{
			// Sorts in place by the reach_lvl of the reward that grants each skill's item. If a
			// skill has no item or no reward, the comparer throws and List.Sort reports it as
			// InvalidOperationException. Entries with equal reach_lvl have no guaranteed order,
			// because List.Sort is unstable.
			targetSkillList.Sort((x, y) =>
			{
				ItemInfo itemX = ItemManager.Instance.GetItemBySkillID(x.element.id_key_skill);
				ItemInfo itemY = ItemManager.Instance.GetItemBySkillID(y.element.id_key_skill);
				RewardData rewardX = RewardManager.Instance.GetRewardBySkillItemID(itemX.element.itemid);
				RewardData rewardY = RewardManager.Instance.GetRewardBySkillItemID(itemY.element.itemid);
				return rewardX.info.element.reach_lvl.CompareTo(rewardY.info.element.reach_lvl);
			});
		}

		public void CheckSkillsToUnlock(int itemID)
		{
			var rewardsToClaim = new List<RewardData>();

			InventoryItem inventoryItem = InventoryManager.Instance.GetItemById(itemID);
			if (inventoryItem == null)
				return;

			// Only troop items can have skills to unlock. Any other inventory item returns without
			// contacting the server.
			if (inventoryItem.ItemType != ItemType.Troops)
				return;

			TroopItem troop = inventoryItem as TroopItem;
			if (troop == null)
				return;

			var rewards = RewardManager.Instance.GetRewardsByType(RewardType.OneTimeReward);
			// Keeps the one-time rewards whose b1 item id resolves to a Skills item.
			var skillRewards = rewards.FindAll(x =>
			{
				ItemInfo info = ItemManager.Instance.GetItemById(x.info.element.b1);
				return info != null && info.itemType == ItemType.Skills;
			});

			foreach (var reward in skillRewards)
			{
				ItemInfo skillItem = ItemManager.Instance.GetItemById(reward.info.element.b1);
				if (skillItem == null)
					continue;

				int skillId;
				if (!int.TryParse(skillItem.element.iteminfo, out skillId))
					continue;

				SkillInfo keyedSkill = GetSkillByIdKey(skillId);
				// The keyed skill may be any level, so the code looks up its level-1 row by
				// skill_id. That level-1 entry is the one it checks against the troop's item and
				// skills.
				SkillInfo skill = keyedSkill != null ? GetSkillByIdAndLevel(keyedSkill.element.skill_id, 1) : null;
				if (skill != null)
				{
					if (skill.element.itemid != itemID)
						continue;

					// A reward is queued only when the troop lacks this level-1 skill and its
					// level is at least reach_lvl. For example, a troop at level 5 qualifies for a
					// reward with reach_lvl 5 but not one with 6.
					if (!troop.skills.Contains(skill) && troop.level >= reward.info.element.reach_lvl)
						rewardsToClaim.Add(reward);
				}
			}

			// Rewards are gathered first and sent afterwards, each as its own RewardAction
			// request.
			foreach (var reward in rewardsToClaim)
			{
				var rewardAction = NMOperation.RewardAction.CreateCommand<NMOperation.RewardAction>();
				rewardAction.Request.RewardID = reward.info.element.rewardid;
				NetworkManager.Instance.QueryServerEvent(rewardAction, false);
			}
		}
	}
}
