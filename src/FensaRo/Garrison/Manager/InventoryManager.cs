/*
 * Keeps the player's garrison inventory in memory: troops, identified runes and stacks of raw
 * (unidentified) runes, all held in one shared item list that is also split into a rune list and a
 * raw-rune table keyed by rarity. Create loads the rune data from the profile strings, and
 * LoadTroops must run afterwards because equipped runes are found by unique id among those
 * already-loaded runes. Troops not yet owned are held apart as level-1 placeholders until AddItem
 * unlocks them. Each change to a troop's level, runes or rune words ends by rebuilding its stats
 * from the base template through LoadTroopInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FensaRo.Garrison.Data.Runes;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;

namespace FensaRo.Garrison.Manager
{
    public class InventoryManager : Common.GarrisonSingleton<InventoryManager>
    {
        /// <summary>
        /// Rune rarities run from 1 to this value; LoadRawRunes creates one raw-rune bucket per
        /// rarity in that range.
        /// </summary>
        public const int TOTAL_RUNE_RARITY = 5;
        /// <summary>
        /// Every owned item of any kind. m_runes and m_rawRunes hold the same objects again, so
        /// each add or remove below updates this list and the matching index together.
        /// </summary>
        private List<Common.InventoryItem> m_items = new List<Common.InventoryItem>();
        /// <summary>
        /// Level-1 placeholders for troop types the player does not own yet; filled by
        /// LoadDisabledTroopItems and emptied one entry at a time by UnlockTroop.
        /// </summary>
        private System.Collections.Generic.List<FensaRo.Garrison.Common.TroopItem> m_disabledTroopItems;
        /// <summary>
        /// Raw-rune stacks grouped by rarity, with keys 1 to TOTAL_RUNE_RARITY. The indexer is used
        /// directly when adding, so a container whose rarity is outside that range cannot be
        /// stored.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<FensaRo.Garrison.Common.RawRunesItem>> m_rawRunes = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<FensaRo.Garrison.Common.RawRunesItem>>();

        /// <summary>
        /// Identified runes, both equipped and unequipped; troops refer to these same RuneItem
        /// objects from their slots.
        /// </summary>
        private System.Collections.Generic.List<FensaRo.Garrison.Common.RuneItem> m_runes = new System.Collections.Generic.List<FensaRo.Garrison.Common.RuneItem>();

        public InventoryManager() : base() { }
        /// <summary>
        /// The static instance is set before Load runs and is cleared again if Load reports
        /// failure, so a failed creation leaves no half-built instance behind.
        /// </summary>
        public static InventoryManager Create(ProfileData profileData)
        {
            _this = new InventoryManager();

            if (!_this.Load(profileData))
            {
                Debug.LogError("Failed to initialize InventoryManager");
                _this = null;
                return null;
            }

            return _this;
        }

        /// <summary>
        /// Raw runes are loaded first because LoadRawRunes clears and rebuilds the rarity table;
        /// the five rune strings are then appended one after another into m_runes and m_items.
        /// </summary>
        private bool Load(ProfileData profileData)
        {
            LoadRawRunes(profileData.rawrunes);
            LoadRunes(profileData.rune0);
            LoadRunes(profileData.rune1);
            LoadRunes(profileData.rune2);
            LoadRunes(profileData.rune3);
            LoadRunes(profileData.rune4);

            return (true);
        }

        /// <summary>
        /// Always builds the five empty rarity buckets before anything else, so lookups by rarity 1
        /// to 5 find a list even when the profile holds no raw runes.
        /// </summary>
        private void LoadRawRunes(string rawRunesString)
        {
            m_rawRunes.Clear();

            for (int i = 1; i <= TOTAL_RUNE_RARITY; i++)
            {
                m_rawRunes.Add(i, new List<FensaRo.Garrison.Common.RawRunesItem>());
            }

            if (string.IsNullOrEmpty(rawRunesString))
                return;

            List<FensaRo.Garrison.Data.Runes.RawRunesContainer> rawRunesContainers = FensaRo.Garrison.Data.Runes.RawRunesContainer.BuildFromString(rawRunesString);
            foreach (FensaRo.Garrison.Data.Runes.RawRunesContainer rawRunesContainer in rawRunesContainers)
            {
                // Null containers and containers whose rune id has no ItemInfo are skipped rather
                // than aborting the load, so one bad entry drops only that stack.
                if (rawRunesContainer == null)
                    continue;

                Common.ItemInfo itemInfo = Common.GarrisonSingleton<RunesManager>.Instance.GetItemInfoByRuneId(rawRunesContainer.RuneID);
                if (itemInfo == null)
                {
                    Debug.LogWarning("[LoadRunes] Unable to find raw rune's ItemInfo with rune id: " + rawRunesContainer.RuneID);
                    continue;
                }

                Common.RawRunesItem rawRunesItem = new Common.RawRunesItem();
                rawRunesItem.rawRunes = rawRunesContainer;
                rawRunesItem.itemInfo = itemInfo;
                rawRunesItem.isNew = false;
                // The container's Rarity picks the bucket; it must be between 1 and
                // TOTAL_RUNE_RARITY or the dictionary indexer throws.
                m_rawRunes[rawRunesItem.rawRunes.Rarity].Add(rawRunesItem);
                m_items.Add(rawRunesItem);
            }
        }

        /// <summary>
        /// Appends without clearing, since Load calls it once for each of the five profile rune
        /// strings.
        /// </summary>
        private void LoadRunes(string runes)
        {
            if (string.IsNullOrEmpty(runes))
                return;

            List<FensaRo.Garrison.Data.Runes.Rune> rs = FensaRo.Garrison.Data.Runes.Rune.BuildFromString(runes);
            foreach (FensaRo.Garrison.Data.Runes.Rune r in rs)
            {
                if (r == null)
                    continue;

                Common.ItemInfo itemInfo = Common.GarrisonSingleton<RunesManager>.Instance.GetItemInfoByRuneId(r.RuneID);
                if (itemInfo == null)
                {
                    Debug.LogWarning("[LoadRunes] Unable to find ItemInfo with rune id: " + r.RuneID);
                    continue;
                }

                Common.RuneItem runeItem = new Common.RuneItem();
                runeItem.rune = r;
                // Every rune starts unequipped; LoadEquippedRunes later sets the flag on the runes
                // that a troop's slot list points to.
                runeItem.isEquipped = false;
                runeItem.itemInfo = itemInfo;
                runeItem.isNew = false;
                m_runes.Add(runeItem);
                m_items.Add(runeItem);
            }
        }

        /// <summary>
        /// Builds each owned troop from its saved data and adds it to the inventory, then asks
        /// SkillManager to check unlocks for it. Troops whose data cannot be resolved are skipped
        /// without failing. It returns false only when the placeholder troops for unowned types
        /// cannot be built.
        /// </summary>
        public bool LoadTroops(List<TroopData> troopsData)
        {
            foreach (TroopData troopData in troopsData)
            {
                Common.TroopItem troopItem = CreateTroopItem(troopData, true);
                if (troopItem != null)
                {
                    m_items.Add(troopItem);

                    Common.GarrisonSingleton<SkillManager>.Instance.CheckSkillsToUnlock(troopItem.ItemId);
                }
            }

            if (!LoadDisabledTroopItems())
            {
                Debug.LogError("Unable to load disabled troop items!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runes and rune words are attached before the item and troop lookups because
        /// LoadTroopInfo, called last, applies them to the stats. A null return means the item id
        /// or the id and level pair was not found; the partly built troop is then dropped.
        /// </summary>
        public Common.TroopItem CreateTroopItem(TroopData troopData, bool isRuneUniqueId)
        {
            int itemId = troopData.itemid;
            Common.TroopItem troopItem = new Common.TroopItem();
            troopItem.level = troopData.lvl;
            LoadEquippedRunes(troopItem, troopData, isRuneUniqueId);
            LoadEquippedRuneWords(troopItem, troopData.runewords);
            troopItem.fragments = troopData.frags;

            troopItem.itemInfo = Common.GarrisonSingleton<ItemManager>.Instance.GetItemById(itemId);
            if (troopItem.itemInfo == null)
            {
                Debug.LogError("[LoadTroops] Unable to find ItemInfo with item id: " + itemId);
                return null;
            }

            PopulateSkills(troopItem, troopData.skills);

            troopItem.troopInfoBase = Common.GarrisonSingleton<TroopsManager>.Instance.GetTroopByItemIdAndLevel(itemId, troopItem.level);
            if (troopItem.troopInfoBase == null)
            {
                Debug.LogError("[LoadTroops] Unable to find TroopInfo with item id: " + itemId + ", level: " + troopItem.level);
                return null;
            }

            LoadTroopInfo(troopItem);

            return troopItem;
        }

        private void LoadEquippedRunes(Common.TroopItem troopItem, TroopData troopData, bool isRuneUniqueId)
        {
            // With unique ids, slots point at RuneItems already in m_runes and mark them as
            // equipped; otherwise new RuneItems are built from the rune text and never enter
            // m_runes or m_items.
            if (isRuneUniqueId)
            {
                // runes parameter is the unique ids of your runes
                // e.x: "1510053938057;1510053938070;-1;-1;-1;-1"

                long result;
                // Only pieces that fail to parse as a long are dropped, so "-1" placeholders stay
                // and keep their slot positions; a -1 matches no rune and leaves that slot null.
                List<long> runeUniqueIds = troopData.runes
                                .Split(';')
                                .Where(i => long.TryParse(i, out result))
                                .Select(long.Parse)
                                .ToList();

                // Anything other than exactly six parsed ids leaves troopItem.runes unassigned
                // here and returns, so the troop gets no runes from this data.
                if (runeUniqueIds.Count != 6)
                {
                    Debug.LogWarning("[LoadEquippedRunes] Unexpected rune slots. Expected: " + 6 + ", Actual: " + runeUniqueIds.Count);
                    return;
                }

                troopItem.runes = new Common.RuneItem[6];

                for (int i = 0; i < 6; i++)
                {
                    Common.RuneItem runeItem = GetRuneByUniqueId(runeUniqueIds[i]);
                    if (runeItem != null)
                    {
                        troopItem.runes[i] = runeItem;
                        runeItem.isEquipped = true;
                    }
                    else
                    {
                        troopItem.runes[i] = null;
                    }
                }
            }
            else
            {
                // runes parameter is the rune details
                // e.x: "10001_0_2_20504_1_1;17003_1_2_12345_1_1..."                

                troopItem.runes = new Common.RuneItem[6];
                // Runes fill slots 0, 1, 2 and on in the order they appear in the string, and the
                // loop below nulls the rest up to slot 5.
                int slot = 0;
                if (!string.IsNullOrEmpty(troopData.runes))
                {
                    List<Rune> runes = FensaRo.Garrison.Data.Runes.Rune.BuildFromString(troopData.runes);
                    foreach (Rune rune in runes)
                    {
                        Common.RuneItem runeItem = new Common.RuneItem();
                        runeItem.rune = rune;
                        runeItem.isEquipped = true;
                        troopItem.runes[slot] = runeItem;
                        slot++;
                    }
                }
                for (; slot < 6; slot++)
                {
                    troopItem.runes[slot] = null;
                }
            }
        }

        /// <summary>
        /// Whatever RuneWord.BuildFromString returns is stored, and a null result is replaced by an
        /// empty list so later code can read and add to troop.runeWords without a null check.
        /// </summary>
        public void LoadEquippedRuneWords(Common.TroopItem troop, string runeWordString)
        {            
            List<Data.Runes.RuneWord> runeWords = Data.Runes.RuneWord.BuildFromString(runeWordString);
            troop.runeWords = runeWords;
            if (troop.runeWords == null)
            {
                troop.runeWords = new List<Data.Runes.RuneWord>();
            }
        }

        /// <summary>
        /// Rebuilds troopInfo from troopInfoBase on every call: each public property and field of
        /// the base element is copied by reflection into a new element, and then every equipped
        /// rune and rune word is applied through UpdateTroopInfo. Because it starts from the base
        /// each time, the callers run it after any change to runes, rune words or level. The copy
        /// is shallow, so reference-typed members are shared with the base element.
        /// </summary>
        private void LoadTroopInfo(Common.TroopItem troopItem)
        {
            Info_TroopsElement element = new Info_TroopsElement();
            PropertyInfo[] properties = typeof(Info_TroopsElement).GetProperties();
            foreach (PropertyInfo p1 in properties)
            {
                p1.SetValue(element, p1.GetValue(troopItem.troopInfoBase.element, null), null);
            }
            FieldInfo[] fields = typeof(Info_TroopsElement).GetFields();
            foreach (FieldInfo p2 in fields)
            {
                p2.SetValue(element, p2.GetValue(troopItem.troopInfoBase.element));
            }
            // Only attackRange and troopType come from the base besides the copied element; any
            // other TroopInfo members keep their default values.
            troopItem.troopInfo = new Common.TroopInfo
            {
                element = element,
                attackRange = troopItem.troopInfoBase.attackRange,
                troopType = troopItem.troopInfoBase.troopType
            };

            if (troopItem.runes != null)
            {
                // Apply modification for each runes
                foreach (Common.RuneItem runeItem in troopItem.runes)
                {
                    if (runeItem != null)
                    {
                        troopItem.UpdateTroopInfo(runeItem, true);
                    }
                }
            }

            if (troopItem.runeWords != null)
            {
                foreach (Data.Runes.RuneWord runeWord in troopItem.runeWords)
                {
                    if (runeWord != null)
                    {
                        troopItem.UpdateTroopInfo(runeWord, true);
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds the skill list from a ';'-separated list of skill id keys. Pieces that are not
        /// integers are dropped, and keys that SkillManager does not know are logged and skipped.
        /// For example "12;x;40" yields the keys 12 and 40.
        /// </summary>
        public void PopulateSkills(Common.TroopItem troopItem, string skills)
        {
            troopItem.skills = new List<Common.SkillInfo>();            
            
            List<int> skillIDKeys = skills
                            .Split(';')
                            .Where(i => { int result; return int.TryParse(i, out result); })
                            .Select(int.Parse)
                            .ToList();            
            
            foreach (int skillIDKey in skillIDKeys)
            {
                Common.SkillInfo skillInfo = Common.GarrisonSingleton<SkillManager>.Instance.GetSkillByIdKey (skillIDKey);
                if (skillInfo == null)
                {
                    Debug.LogWarning("SkillIdKey: " + skillIDKey + " not found in SkillManager (info_skill.json)!");
                    continue;
                }
                
                troopItem.skills.Add(skillInfo);

                // A standard skill's distance is also the troop's attack range, so TroopsManager
                // is updated for this item id while the skills are read.
                if (SkillManager.IsStandardSkill(skillInfo.element.skill_id))
                {
                    Common.GarrisonSingleton<TroopsManager>.Instance.UpdateAttackRange(troopItem.ItemId, skillInfo.element.skill_distance);
                }
            }
        }

        /// <summary>
        /// Builds a level-1 placeholder for each troop type in the list below that has no owned
        /// TroopItem yet. Other ItemIDRef values are ignored. A missing level-1 troop or item entry
        /// fails the whole call, leaving only the placeholders built so far.
        /// </summary>
        private bool LoadDisabledTroopItems()
        {
            m_disabledTroopItems = new List<Common.TroopItem>();

            // The cast assumes every TROOP-type entry in m_items is a TroopItem.
            List<Common.TroopItem> availableTroopItems = GetItemsByType(ItemType.TROOP).ConvertAll(o => (Common.TroopItem)o);

            foreach (ItemIDRef troopType in Enum.GetValues(typeof(ItemIDRef)))
            {
                if (troopType != ItemIDRef.MARKSMAN &&
                    troopType != ItemIDRef.GLADIATOR &&
                    troopType != ItemIDRef.AEGIS &&
                    troopType != ItemIDRef.STORM &&
                    troopType != ItemIDRef.CLERIC &&
                    troopType != ItemIDRef.AUTOTITAN &&
                    troopType != ItemIDRef.MARAUDER &&
                    troopType != ItemIDRef.DIVINER &&
                    troopType != ItemIDRef.MIREFIEND &&
                    troopType != ItemIDRef.ASSASSIN &&
                    troopType != ItemIDRef.SCRAMBLE &&
                    troopType != ItemIDRef.THRUM &&
                    troopType != ItemIDRef.BEACON &&
                    troopType != ItemIDRef.DARKWITCH)
                    continue;
                
                if (availableTroopItems.Exists(o => o.TroopType == troopType))
                    continue;

                Common.TroopInfo troopInfo = Common.GarrisonSingleton<TroopsManager>.Instance.GetTroopByTypeAndLevel(troopType, 1);
                
                if (troopInfo == null)
                {
                    Debug.LogError("TroopType: " + troopType.ToString() + ", Level: " + 1 + " not found in TroopsManager (info_troops.json)!");
                    return false;
                }

                Common.ItemInfo itemInfo = Common.GarrisonSingleton<ItemManager>.Instance.GetItemById((int)troopInfo.troopType);                
                if (itemInfo == null)
                {
                    Debug.LogError("ItemId: " + troopInfo.troopType + " not found in ItemManager (info_itemtable.json)!");
                    return false;
                }

                // troopInfoBase and troopInfo are the same object returned by TroopsManager here,
                // not a copy made by LoadTroopInfo, so the range set below is written to that
                // object.
                Common.TroopItem troopItem = new Common.TroopItem
                {
                    level = 1,
                    runes = new Common.RuneItem[6],
                    fragments = string.Empty,
                    troopInfoBase = troopInfo,
                    troopInfo = troopInfo,
                    itemInfo = itemInfo
                };
                
                // Since default skills info don't contain skill distance, we need to take the skill distance from the skill itself                
                SetTroopRangeToDefault(troopItem);
                
                m_disabledTroopItems.Add(troopItem);
            }

            return true;
        }        

        /// <summary>
        /// Uses the first standard skill among the troop's level-1 skills; if none is standard,
        /// attackRange keeps its value from the troop table.
        /// </summary>
        private void SetTroopRangeToDefault(Common.TroopItem troopItem)
        {            
            List<Common.SkillInfo> skills = Common.GarrisonSingleton<SkillManager>.Instance.GetSkillsByItemID (troopItem.itemInfo.element.itemid, 1);
            foreach (Common.SkillInfo skillInfo in skills)
            {
                if (SkillManager.IsStandardSkill(skillInfo.element.skill_id))
                {
                    troopItem.troopInfo.attackRange = skillInfo.element.skill_distance;
                    break;
                }
            }                        
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that change it change the inventory
        /// itself.
        /// </summary>
        public List<Common.InventoryItem> GetItems()
        {            
            return m_items;
        }

        public List<Common.InventoryItem> GetItemsByType(ItemType type)
        {            
            return m_items.FindAll(o => o.ItemType == type);
        }

        /// <summary>
        /// Returns the first item with that id; troops are checked for duplicates by id in AddItem,
        /// so at most one troop per id is added through that path.
        /// </summary>
        public Common.InventoryItem GetItemById(int itemId)
        {            
            return m_items.Find(o => o.ItemId == itemId);
        }

        public List<Common.TroopItem> GetDisabledTroopItems()
        {            
            return m_disabledTroopItems;
        }

        public Common.TroopItem GetDisabledTroopItemById(int itemId)
        {            
            return m_disabledTroopItems.Find(o => o.ItemId == itemId);
        }

        /// <summary>
        /// Moves a placeholder into the owned inventory and gives it default skills and an empty
        /// rune-word list. The id must be in the disabled list; AddItem checks this before calling.
        /// </summary>
        public void UnlockTroop(int itemID)
        {
            Common.TroopItem troopItem = (m_disabledTroopItems.Find(o => o.ItemId == itemID));
            m_disabledTroopItems.Remove(troopItem);
            troopItem.skills = Common.GarrisonSingleton<SkillManager>.Instance.GetDefaultSkillsByItemID(troopItem.ItemId);
            troopItem.runeWords = new List<Data.Runes.RuneWord>();
            m_items.Add(troopItem);
        }

        /// <summary>
        /// Maps a skill item id to its SkillInfo and then to the owned troop whose item id matches
        /// that skill's itemid; returns null when either step finds nothing.
        /// </summary>
        public Common.TroopItem GetTroopItemFromSkillItemID(int skillItemID)
        {
            Common.SkillInfo skillInfo = Common.GarrisonSingleton<SkillManager>.Instance.GetSkillBySkillItemID(skillItemID);
            if (skillInfo == null)
            {
                return null;
            }
            Common.InventoryItem troopItem = m_items.Find(delegate (Common.InventoryItem o)
            {
                Common.TroopItem troopItem2 = o as Common.TroopItem;
                return troopItem2 != null && troopItem2.ItemId == skillInfo.element.itemid;
            });
            if (troopItem != null)
            {
                return troopItem as Common.TroopItem;
            }
            return null;
        }

        /// <summary>
        /// Matches on skill_id only, so the troop owning any level of the skill counts as having
        /// it.
        /// </summary>
        public bool HasSkill(int skillItemID)
        {
            Common.SkillInfo skillInfo = Common.GarrisonSingleton<SkillManager>.Instance.GetSkillBySkillItemID(skillItemID);
            if (skillInfo == null)
            {
                return false;
            }
            Common.TroopItem troopItem = GetTroopItemFromSkillItemID(skillItemID);
            if (troopItem != null)
            {
                return troopItem.skills.Find((Common.SkillInfo x) => x.element.skill_id == skillInfo.element.skill_id) != null;
            }
            return false;
        }

        /// <summary>
        /// Adds the skill unless the troop already has one with the same id_key_skill; does nothing
        /// when the skill or owning troop is unknown.
        /// </summary>
        public void UnlockTroopSkill(int skillItemID)
        {
            Common.SkillInfo skillInfo = Common.GarrisonSingleton<SkillManager>.Instance.GetSkillBySkillItemID(skillItemID);
            if (skillInfo == null)
            {
                return;
            }
            Common.TroopItem troopItem = GetTroopItemFromSkillItemID(skillItemID);
            if (troopItem != null && troopItem.skills.Find((Common.SkillInfo x) => x.element.id_key_skill == skillInfo.element.id_key_skill) == null)
            {
                troopItem.skills.Add(skillInfo);
            }
        }

        /// <summary>
        /// Replaces the first skill that shares the new skill's skill_id, which is how a higher
        /// level takes the place of the old one; if none matches, nothing changes.
        /// </summary>
        public void UpgradeTroopSkill(int skillItemID)
        {
            Common.SkillInfo skillInfo = Common.GarrisonSingleton<SkillManager>.Instance.GetSkillBySkillItemID(skillItemID);
            if (skillInfo == null)
            {
                return;
            }
            Common.TroopItem troopItem = GetTroopItemFromSkillItemID(skillItemID);
            if (troopItem != null)
            {
                for (int i = 0; i < troopItem.skills.Count; i++)
                {
                    if (troopItem.skills[i].element.skill_id == skillInfo.element.skill_id)
                    {
                        troopItem.skills[i] = skillInfo;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Virtual currency is passed on to ProfileManager by its currency type, and a troop is
        /// unlocked from the placeholders. Any other item type passes the checks and returns true
        /// without changing this inventory.
        /// </summary>
        public bool AddItem(Common.ItemInfo newItem, int quantity)
        {
            if (newItem.itemType == ItemType.NA || newItem.itemType == ItemType.RealCurrency)
            {
                Debug.LogWarning("Cannot add ItemType: " + newItem.itemType.ToString());
                return (false);
            }

            if (quantity < 1)
            {
                Debug.LogWarning("Cannot add item id: " + newItem.element.itemid.ToString() + " with quantity: " + quantity.ToString());
                return false;
            }

            int itemId = newItem.element.itemid;
            if (newItem.itemType == ItemType.VirtualCurrency)
            {
                CurrencyType currencyType = Common.GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(itemId);
                Common.GarrisonSingleton<ProfileManager>.Instance.AddCurrencyByType(currencyType, quantity);
            }
            else if (newItem.itemType == ItemType.TROOP)
            {
                // A troop quantity other than 1 is only logged; at most one troop is still
                // unlocked.
                if (quantity != 1)
                {
                    Debug.LogWarning("Adding item: " + newItem.element.name + " with quantity of " + quantity + ", different than the allowed quantity of " + 1);
                }

                // Refuses a troop that is already owned, and the next check refuses one that has
                // no placeholder, so UnlockTroop is called only for a placeholder that exists.
                Common.InventoryItem item = GetItemById(itemId);
                if (item != null)
                {
                    Debug.LogWarning("Already have ItemType: " + newItem.itemType.ToString() + ", ItemId: " + itemId + ", Name: " + newItem.element.name + " in the inventory.");
                    return false;
                }

                Common.TroopItem troopItem = GetDisabledTroopItemById(itemId);
                if (troopItem == null)
                {
                    Debug.LogWarning("Cannot find ItemType: " + newItem.itemType.ToString() + ", ItemId: " + itemId + ", Name: " + newItem.element.name + " in the disabled troop items.");
                    return false;
                }

                UnlockTroop(itemId);
            }

            return (true);
        }

        /// <summary>
        /// The new base for that level is set before LoadTroopInfo so the rebuilt stats use it; the
        /// stored level is updated only after the rebuild succeeds. An unknown item or level leaves
        /// the troop unchanged.
        /// </summary>
        public bool UpdateTroopLevel(int troopItemId, int level)
        {
            Common.InventoryItem inventoryItem = GetItemById(troopItemId);
            if (inventoryItem == null)
            {
                Debug.LogError("[UpdateTroopLevel] Troop item id: " + troopItemId + " not found in InventoryManager!");
                return false;
            }

            Common.TroopItem troopItem = inventoryItem as Common.TroopItem;
            if (troopItem == null)
            {
                Debug.LogError("[UpdateTroopLevel] Item id: " + troopItemId + " is not a valid TroopItem!");
                return false;
            }

            var newTroopInfoBase = Common.GarrisonSingleton<TroopsManager>.Instance.GetTroopByItemIdAndLevel(troopItemId, level);
            if (newTroopInfoBase == null)
            {
                Debug.LogError("[UpdateTroopLevel] Unable to find TroopInfo with item id: " + troopItemId + ", level: " + troopItem.level);
                return false;
            }
            troopItem.troopInfoBase = newTroopInfoBase;

            LoadTroopInfo(troopItem);

            troopItem.level = level;

            return true;
        }

        /// <summary>
        /// The skill item's iteminfo text is read as a skill id key and the level-1 skill for it is
        /// appended to the owning troop. Nothing happens if the text is not an integer or the
        /// skill, item or troop cannot be found.
        /// </summary>
        public void AcquireNewSkill(int skillItemID)
        {
            Common.ItemInfo itemInfo = Common.GarrisonSingleton<ItemManager>.Instance.GetItemById(skillItemID);
            if (itemInfo == null)
            {
                return;
            }
            
            int skillIDKey;
            bool isInt = Int32.TryParse(itemInfo.element.iteminfo, out skillIDKey);
            
            if (isInt)
            {
                Common.SkillInfo skillInfo = Common.GarrisonSingleton<SkillManager>.Instance.GetSkillByIdAndLevel(skillIDKey, 1);
                if (skillInfo != null)
                {
                    Common.InventoryItem troopInvItem = GetItemById(skillInfo.element.itemid);                    
                    if (troopInvItem != null)
                    {
                        Common.TroopItem troopItem = troopInvItem as FensaRo.Garrison.Common.TroopItem;
                        if (troopItem != null)
                        {
                            troopItem.skills.Add(skillInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live table, so changes made through it affect the inventory.
        /// </summary>
        public Dictionary<int, List<Common.RawRunesItem>> GetAllRawRunes()
        {
            return m_rawRunes;
        }

        /// <summary>
        /// Returns the stored list for a known rarity, so changes to it change the inventory; for
        /// an unknown rarity a new empty list is returned and changing it has no effect.
        /// </summary>
        public List<Common.RawRunesItem> GetAllRawRunesByRarity(int rarity)
        {
            if (m_rawRunes.ContainsKey(rarity))
                return m_rawRunes[rarity];
            else
                return new List<Common.RawRunesItem>();
        }

        public Common.RawRunesItem GetRawRunesByRuneIDAndRarity(int runeID, int rarity)
        {
            if (!m_rawRunes.ContainsKey(rarity))
                return null;

            return m_rawRunes[rarity].Find(o => o.rawRunes.RuneID == runeID);
        }

        /// <summary>
        /// Gathers the matching stacks from every rarity, sorts them by rarity from lowest to
        /// highest and takes the last. List.Sort does not keep order among equal rarities, so with
        /// ties any one of them may be returned.
        /// </summary>
        public Common.RawRunesItem GetFinestRawRuneByRuneID(int runeID)
        {
            // Get all raw runes with runeID of X.
            // Find the highest rarity value and assign that to rarity.

            List<Common.RawRunesItem> rawRuneList = new List<Common.RawRunesItem>();
            foreach (List<Common.RawRunesItem> list in m_rawRunes.Values)
            {
                rawRuneList.AddRange(list.FindAll(x => x.rawRunes.RuneID == runeID));
            }
            if (rawRuneList == null || rawRuneList.Count == 0)
                return null;

            rawRuneList.Sort((Common.RawRunesItem x, Common.RawRunesItem y) => x.rawRunes.Rarity.CompareTo(y.rawRunes.Rarity));

            return rawRuneList[rawRuneList.Count - 1];
        }

        /// <summary>
        /// Same highest-rarity pick as above, but over the given list and only among unequipped
        /// runes. GetRuneWordRarityByRuneWord passes a working copy from which it removes each rune
        /// it picks.
        /// </summary>
        public Common.RuneItem GetFinestRuneByRuneID(int runeID, List<Common.RuneItem> runeList)
        {
            // Get all runes with runeID of X.
            // Find the highest rarity value and assign that to rarity.

            List<Common.RuneItem> rawRuneList = runeList.FindAll(x => x.rune.RuneID == runeID && !x.isEquipped);
            if (rawRuneList == null || rawRuneList.Count == 0)
                return null;

            rawRuneList.Sort((x, y) => x.rune.Rarity.CompareTo(y.rune.Rarity));

            return rawRuneList[rawRuneList.Count - 1];
        }

        public List<Common.RuneItem> GetAllRunes()
        {
            return m_runes;
        }

        public Common.RuneItem GetRuneByUniqueId(long uniqueId)
        {
            return m_runes.Find(o => o.rune.UniqueID == uniqueId);
        }

        public List<Common.RuneItem> GetRunesByRuneIDAndRarityAndLevel(int runeID, int rarity, int level)
        {
            // get list of runes with runeID of x and returns all the ones that are the specified rarity and level.
            // will return all runes that match.
            return m_runes.FindAll(x => x.rune.RuneID == runeID && x.rune.Rarity == rarity && x.rune.Level == level);
        }

        /// <summary>
        /// Keeps the first rune found in m_runes order for each rune id, rarity and level
        /// combination. For example, three runes with id 4, rarity 2 and level 1 yield only the
        /// first of them. The search is quadratic in the number of runes.
        /// </summary>
        public List<Common.RuneItem> GetUniqueRunesByRuneIDAndRarityAndLevel()
        {
            List<Common.RuneItem> list = new List<Common.RuneItem>();
            foreach (Common.RuneItem runeItem in m_runes)
            {
                Common.RuneItem runeItem2 = list.Find(x => x.rune.RuneID == runeItem.rune.RuneID && x.rune.Rarity == runeItem.rune.Rarity && x.rune.Level == runeItem.rune.Level);
                if (runeItem2 != null)
                {
                    continue;
                }
                list.Add(runeItem);
            }
            return list;
        }

        public List<Common.RuneItem> GetAllUnequippedRunes()
        {
            return m_runes.FindAll(o => !o.isEquipped);
        }

        /// <summary>
        /// Merges into the existing stack with the same rune id and rarity by adding counts: a
        /// stack of 2 receiving 3 becomes 5. Otherwise the given container object itself becomes a
        /// new stack. Either way the stack is flagged as new.
        /// </summary>
        public void AddRawRune(Data.Runes.RawRunesContainer rawRunesContainer)
        {
            if (rawRunesContainer == null)
                return;

            Common.RawRunesItem rawRunesItem = GetRawRunesByRuneIDAndRarity(rawRunesContainer.RuneID, rawRunesContainer.Rarity);
            if (rawRunesItem == null)
            {
                Common.ItemInfo itemInfo = Common.GarrisonSingleton<RunesManager>.Instance.GetItemInfoByRuneId(rawRunesContainer.RuneID);
                if (itemInfo == null)
                {
                    Debug.LogWarning("[AddRune] Unable to find raw rune's ItemInfo with rune id: " + rawRunesContainer.RuneID);
                    return;
                }

                rawRunesItem = new Common.RawRunesItem();
                rawRunesItem.rawRunes = rawRunesContainer;
                rawRunesItem.itemInfo = itemInfo;
                rawRunesItem.isNew = true;
                m_rawRunes[rawRunesItem.rawRunes.Rarity].Add(rawRunesItem);
                m_items.Add(rawRunesItem);
            }
            else
            {
                rawRunesItem.rawRunes.Count += rawRunesContainer.Count;
                rawRunesItem.isNew = true;
            }
        }

        /// <summary>
        /// Takes runes from the front of the rarity's list regardless of rune id. A whole stack is
        /// dropped when the remaining count covers it; otherwise it is reduced. Example: stacks of
        /// 3 and 5 with count 4 remove the first stack (count becomes 1) and leave the second at 4.
        /// A count larger than the total empties the rarity and the remainder is ignored.
        /// </summary>
        public void RemoveRawRunes(int rarity, int count = 1)
        {
            List<Common.RawRunesItem> currentRawRunes = GetAllRawRunesByRarity(rarity);
            if (currentRawRunes.Count == 0)
            {
                Debug.LogWarning("There are no raw runes of this rarity to remove : " + rarity.ToString());
                return;
            }

            while (count > 0 && currentRawRunes.Count > 0)
            {
                Common.RawRunesItem selectedRawRune = currentRawRunes[0];
                int containerCount = selectedRawRune.rawRunes.Count;
                if (count >= containerCount)
                {
                    count -= containerCount;
                    // currentRawRunes is the list held in m_rawRunes, so this removal updates the
                    // rarity table as well as the shared item list below.
                    currentRawRunes.Remove(selectedRawRune);
                    m_items.Remove(selectedRawRune);
                }
                else
                {
                    selectedRawRune.rawRunes.Count -= count;
                    count = 0;
                }
            }
        }

        /// <summary>
        /// Sums every stack of the rarity and removes that many, which empties the rarity through
        /// RemoveRawRunes.
        /// </summary>
        public void RemoveRawRunesAll(int rarity)
        {
            // Remove all runes of a specific rarity
            int allRunesCount = GetAllRawRunesByRarity(rarity).Sum(o => o.rawRunes.Count);
            RemoveRawRunes(rarity, allRunesCount);
        }

        /// <summary>
        /// Spends one raw rune of the new rune's rarity, taken from the first stack of that rarity,
        /// and then adds the identified rune.
        /// </summary>
        public void IdentifyRawRune(Data.Runes.Rune newRune)
        {
            // Remove one raw rune of specific rarity
            RemoveRawRunes(newRune.Rarity, 1);
            // Add identified rune in our inventory
            AddRune(newRune);
        }

        /// <summary>
        /// The result is added first so its stack exists and supplies the item id used to find the
        /// combine recipe. Each source entry whose item has rune upgrade info is then removed by
        /// its level as a rarity and its quantity, using RemoveRawRunes, which does not filter by
        /// rune id.
        /// </summary>
        public void CombineRawRune(Data.Runes.RawRunesContainer result)
        {
            // Add result raw rune in our inventory
            AddRawRune(result);
            // Get combine info
            Common.RawRunesItem runesItem = GetRawRunesByRuneIDAndRarity(result.RuneID, result.Rarity);
            Common.CombineInfo combineInfo = Common.GarrisonSingleton<CombineManager>.Instance.GetCombineForResultRuneRarity(runesItem.ItemId, result.Rarity);
            if (combineInfo == null)
            {
                Debug.LogWarning("Can not find target combine!");
                return;
            }
            //Remove combined raw runes
            foreach (Common.CombineData combineData in combineInfo.sourceItems)
            {
                Common.RuneUpgradeInfo runeUpgradeInfo = Common.GarrisonSingleton<RunesManager>.Instance.GetRuneInfoByItemId(combineData.info.element.itemid);
                if (runeUpgradeInfo != null)
                    RemoveRawRunes(combineData.level, combineData.quantity);
            }
        }

        /// <summary>
        /// Ignores a null rune or a unique id that is already present, so one rune cannot be listed
        /// twice; a rune id without ItemInfo is also refused.
        /// </summary>
        public void AddRune(Data.Runes.Rune rune)
        {
            if (rune == null)
            {
                return;
            }

            if (GetRuneByUniqueId(rune.UniqueID) != null)
            {
                Debug.LogWarning("[AddRune] Rune with unique id: " + rune.UniqueID + " already exists in inventory.");
                return;
            }

            Common.ItemInfo itemInfo = Common.GarrisonSingleton<RunesManager>.Instance.GetItemInfoByRuneId(rune.RuneID);
            if (itemInfo == null)
            {
                Debug.LogWarning("[AddRune] Unable to find ItemInfo with rune id: " + rune.RuneID);
                return;
            }

            Common.RuneItem runeItem = new Common.RuneItem();
            runeItem.rune = rune;
            runeItem.isEquipped = false;
            runeItem.itemInfo = itemInfo;
            runeItem.isNew = true;
            m_runes.Add(runeItem);
            m_items.Add(runeItem);
        }

        /// <summary>
        /// Removes the rune from both lists; troop slots that still point to it are not changed
        /// here.
        /// </summary>
        public void RemoveRune(long uniqueId)
        {
            Common.RuneItem rune = GetRuneByUniqueId(uniqueId);
            if (rune == null)
            {
                Debug.LogWarning("[RemoveRune] Rune with unique id: " + uniqueId + " does NOT exist in inventory.");
                return;
            }

            m_runes.Remove(rune);
            m_items.Remove(rune);
        }

        public void UpdateRuneStatus(long uniqueId, bool isEquipped)
        {
            Common.RuneItem rune = GetRuneByUniqueId(uniqueId);
            if (rune == null)
            {
                Debug.LogWarning("[UpdateRuneStatus] Rune with unique id: " + uniqueId + " does NOT exist in inventory.");
                return;
            }

            rune.isEquipped = isEquipped;
        }

        /// <summary>
        /// Swaps the rune data inside the existing RuneItem, so troop slots that hold this item see
        /// the new data. Every owned troop is then rebuilt because any of them may have it
        /// equipped.
        /// </summary>
        public void UpdateRune(long uniqueId, Data.Runes.Rune rune)
        {
            Common.RuneItem runeItem = GetRuneByUniqueId(uniqueId);
            if (runeItem == null)
            {
                Debug.LogWarning("[UpdateRune] Rune with unique id: " + uniqueId + " does NOT exist in inventory.");
                return;
            }

            runeItem.rune = rune;
            runeItem.isNew = true;

            List<Common.TroopItem> troopItems = GetItemsByType(ItemType.TROOP).ConvertAll(x => (Common.TroopItem)x);
            foreach (Common.TroopItem troopItem in troopItems)
            {
                LoadTroopInfo(troopItem);
            }
        }

        /// <summary>
        /// Checks rune, troop and slot (0 to 5) in that order and changes nothing if any is
        /// invalid. The previous rune in the slot is taken out of the inventory entirely and any
        /// rune word that covers the slot is dropped before the new rune goes in and the stats are
        /// rebuilt.
        /// </summary>
        public bool EquipRuneOnTroop(long runeUniqueId, int troopItemId, int slot)
        {
            Common.RuneItem runeItem = GetRuneByUniqueId(runeUniqueId);
            if (runeItem == null)
            {
                Debug.LogError("[EquipRuneOnTroop] Rune with unique id: " + runeUniqueId + " does NOT exist in inventory!");
                return false;
            }

            Common.InventoryItem inventoryItem = GetItemById(troopItemId);
            if (inventoryItem == null)
            {
                Debug.LogError("[EquipRuneOnTroop] Troop item id: " + troopItemId + " not found in InventoryManager!");
                return false;
            }

            Common.TroopItem troopItem = inventoryItem as Common.TroopItem;
            if (troopItem == null)
            {
                Debug.LogError("[EquipRuneOnTroop] Item id: " + troopItemId + " is not a valid TroopItem!");
                return false;
            }

            if (slot < 0 || slot >= 6)
            {
                Debug.LogError("[EquipRuneOnTroop] Slot: " + slot + " is not a valid slot!");
                return false;
            }

            CheckRunesAndRuneWordsAfterRuneEquip(runeItem, troopItem, slot);

            troopItem.runes[slot] = runeItem;
            runeItem.isEquipped = true;

            LoadTroopInfo(troopItem);

            Common.UnitySingleton<Common.SoundManager>.Instance.PlayWorldUISound(Common.MenuSFX.MENU_RUNE_EQUIP);

            return true;
        }

        /// <summary>
        /// An empty slot counts as success. The removed rune stays in m_runes as an unequipped
        /// rune, unlike a rune that is replaced by EquipRuneOnTroop.
        /// </summary>
        public bool RemoveRuneOnTroop(int troopItemId, int slot)
        {
            Common.InventoryItem inventoryItem = GetItemById(troopItemId);
            if (inventoryItem == null)
            {
                Debug.LogError("[RemoveRuneOnTroop] Troop item id: " + troopItemId + " not found in InventoryManager!");
                return false;
            }

            Common.TroopItem troopItem = inventoryItem as Common.TroopItem;
            if (troopItem == null)
            {
                Debug.LogError("[RemoveRuneOnTroop] Item id: " + troopItemId + " is not a valid TroopItem!");
                return false;
            }

            if (slot < 0 || slot >= 6)
            {
                Debug.LogError("[RemoveRuneOnTroop] Slot: " + slot + " is not a valid slot!");
                return false;
            }

            // Check if rune exists
            Common.RuneItem runeToRemove = troopItem.runes[slot];
            if (runeToRemove == null)
            {
                return true;
            }

            runeToRemove.isEquipped = false;

            troopItem.runes[slot] = null;

            LoadTroopInfo(troopItem);
            return true;
        }

        /// <summary>
        /// Clears the word's slots and overlapping rune words first, then equips each mapped rune
        /// through EquipRuneOnTroop, and only then records the word. The order matters: if the word
        /// were added before the equips, EquipRuneOnTroop would see it covering the slot and remove
        /// it again.
        /// </summary>
        public void EquipRuneWordOnTroop(Data.Runes.RuneWord runeWord, int troopItemID)
        {
            Common.InventoryItem inventoryItem = GetItemById(troopItemID);
            if (inventoryItem == null)
            {
                Debug.LogError("[RemoveRuneWordOnTroop] Troop item id: " + troopItemID + " not found in InventoryManager!");
                return;
            }

            Common.TroopItem troopItem = inventoryItem as Common.TroopItem;
            if (troopItem == null)
            {
                Debug.LogError("[RemoveRuneWordOnTroop] Item id: " + troopItemID + " is not a valid TroopItem!");
                return;
            }

            CheckRunesAndRuneWordsAfterRuneWordEquip(runeWord, troopItem);

            RemoveRawRunesOfRuneWord(runeWord);

            foreach (var item in runeWord.SlotRuneMap)
            {
                // Value[1] is used as the unique id of the rune to place in the slot numbered by
                // Key; an id not found in m_runes makes EquipRuneOnTroop log and leave that slot
                // empty.
                EquipRuneOnTroop(item.Value[1], troopItemID, item.Key);

            }

            troopItem.runeWords.Add(runeWord);
            LoadTroopInfo(troopItem);

        }

        /// <summary>
        /// Replaces the troop's rune word that has the same UniqueID with the given one. If none
        /// matches, the list is unchanged but the stats are still rebuilt.
        /// </summary>
        public void UpgradeRuneWordOnTroop(Data.Runes.RuneWord runeWord, int troopItemID)
        {
            Common.InventoryItem inventoryItem = GetItemById(troopItemID);
            if (inventoryItem == null)
            {
                Debug.LogError("[RemoveRuneWordOnTroop] Troop item id: " + troopItemID + " not found in InventoryManager!");
                return;
            }

            Common.TroopItem troopItem = inventoryItem as Common.TroopItem;
            if (troopItem == null)
            {
                Debug.LogError("[RemoveRuneWordOnTroop] Item id: " + troopItemID + " is not a valid TroopItem!");
                return;
            }

            RuneWord runeWordOnTroop = troopItem.runeWords.Find(o => o.UniqueID == runeWord.UniqueID);
            if (runeWordOnTroop != null)
            {
                troopItem.runeWords.Remove(runeWordOnTroop);
                troopItem.runeWords.Add(runeWord);
            }

            LoadTroopInfo(troopItem);
        }

        /// <summary>
        /// Called before a new rune goes into a slot: the rune it displaces is marked unequipped
        /// and removed from both inventory lists, and every rune word that includes this slot is
        /// removed from the troop.
        /// </summary>
        private void CheckRunesAndRuneWordsAfterRuneEquip(Common.RuneItem runeItem, Common.TroopItem troopItem, int slot)
        {
            Common.RuneItem runeToRemove = troopItem.runes[slot];
            if (runeToRemove != null)
            {
                runeToRemove.isEquipped = false;

                m_runes.Remove(runeToRemove);
                m_items.Remove(runeToRemove);
            }

            if (troopItem.runeWords != null)
            {
                // Walks backward so RemoveAt does not shift an unchecked entry into the index just
                // visited.
                for (int i = troopItem.runeWords.Count - 1; i >= 0; --i)
                {
                    if (troopItem.runeWords[i].SlotRuneMap.ContainsKey(slot))
                    {
                        troopItem.runeWords.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Empties every slot the incoming word covers, taking any displaced runes out of the
        /// inventory, then removes each existing rune word that shares any of those slots.
        /// </summary>
        private void CheckRunesAndRuneWordsAfterRuneWordEquip(Data.Runes.RuneWord runeWord, Common.TroopItem troopItem)
        {
            foreach (KeyValuePair<int, long[]> item in runeWord.SlotRuneMap)
            {
                Common.RuneItem runeToRemove = troopItem.runes[item.Key];

                if (runeToRemove != null)
                {
                    runeToRemove.isEquipped = false;

                    m_runes.Remove(runeToRemove);
                    m_items.Remove(runeToRemove);                    
                }

                troopItem.runes[item.Key] = null;
            }

            if (troopItem.runeWords != null)
            {
                foreach (var item in runeWord.SlotRuneMap)
                {
                    for (int i = troopItem.runeWords.Count - 1; i >= 0; --i)
                    {
                        if (troopItem.runeWords[i].SlotRuneMap.ContainsKey(item.Key))
                        {
                            troopItem.runeWords.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only checks that each slot entry carries at least two values, logging an error for each
        /// short entry; no raw runes or other state are changed.
        /// </summary>
        private void RemoveRawRunesOfRuneWord(Data.Runes.RuneWord runeWord)
        {
            foreach (KeyValuePair<int, long[]> item in runeWord.SlotRuneMap)
            {
                if (item.Value.Length < 2)
                {
                    Debug.LogError("RuneWord info not complete!");
                    continue;
                }
            }
        }

        /// <summary>
        /// True when at least one unequipped rune with this rune id is owned.
        /// </summary>
        public bool IsRuneOwnedForRuneWord(int runeID)
        {
            Common.RuneItem rune = m_runes.Find(x => x.rune.RuneID == runeID && !x.isEquipped);
            return rune != null;
        }

        /// <summary>
        /// Each rune id in the word needs its own unequipped rune; unique ids already matched are
        /// excluded so one rune cannot count twice. For example ids [7, 7] with a single unequipped
        /// rune 7 return false because the second lookup finds nothing.
        /// </summary>
        public bool IsRuneWordRunesOwned(Common.RuneWordInfo runeWord)
        {
            List<long> foundUniqueIDs = new List<long>();
            foreach (int runeID in runeWord.runeIDs)
            {                
                Common.RuneItem rune = m_runes.Find(x => x.rune.RuneID == runeID && !x.isEquipped && !foundUniqueIDs.Contains (x.rune.UniqueID));
                if (rune != null)
                    foundUniqueIDs.Add(rune.rune.UniqueID);
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The rarity is computed once per attribute, and every call gives the same value because
        /// nothing changes between them.
        /// </summary>
        public List<Common.RuneWordAttrInfo> GetRuneWordAttrsByRuneWord(Common.RuneWordInfo runeWord)
        {
            List<Common.RuneWordAttrInfo> result = new List<Common.RuneWordAttrInfo>();

            foreach (int attrID in runeWord.runeWordAttrIDs)
            {
                result.Add(Common.GarrisonSingleton<RunesManager>.Instance.GetRuneWordAttrByAttrIDAndRarity(attrID, GetRuneWordRarityByRuneWord(runeWord)));
            }

            return result;
        }

        /// <summary>
        /// The word's rarity is the lowest rarity among the best unequipped runes chosen for its
        /// ids, starting from 5, with a missing rune counting as 1. Chosen runes are removed from a
        /// copy of m_runes so repeated ids use different runes. Example: ids [7, 7, 9] with
        /// unequipped 7s at rarities 4 and 2 and a 9 at 5 pick 4, 2 and 5, giving 2.
        /// </summary>
        public int GetRuneWordRarityByRuneWord(Common.RuneWordInfo runeWord)
        {
            int result = TOTAL_RUNE_RARITY;
            List<Common.RuneItem> currentRunes = new List<Common.RuneItem>(m_runes);
            foreach (int runeID in runeWord.runeIDs)
            {                
                Common.RuneItem useRune = GetFinestRuneByRuneID(runeID, currentRunes);
                int runeRarity = (useRune == null) ? 1 : useRune.rune.Rarity;
                result = (result > runeRarity) ? runeRarity : result;
                if (useRune != null)
                    currentRunes.Remove(useRune);
            }

            return result;
        }

        /// <summary>
        /// Returns the lowest rarity at or above runeWordRarity among raw-rune stacks with this id,
        /// or 6, one above the top rarity, when there is none. Example: stacks of id 3 at rarities
        /// 2 and 4 with runeWordRarity 3 give 4; with runeWordRarity 5 they give 6.
        /// </summary>
        public int GetRawRuneRarityByRuneWordRarity(int rawRuneID, int runeWordRarity)
        {
            List<Common.RawRunesItem> allRelatedRawRunes = new List<Common.RawRunesItem>();
            foreach (int rarity in m_rawRunes.Keys)
            {
                if (rarity >= runeWordRarity)
                {
                    allRelatedRawRunes.AddRange(m_rawRunes[rarity].FindAll(x => x.rawRunes.RuneID == rawRuneID));
                }
            }
            if (allRelatedRawRunes == null)
                return -1;

            int result = 6;
            foreach (Common.RawRunesItem rawRunesItem in allRelatedRawRunes)
            {
                result = (rawRunesItem.rawRunes.Rarity < result) ? rawRunesItem.rawRunes.Rarity : result;
            }

            return result;
        }

        /// <summary>
        /// Same rule as above for unequipped runes in the given list: the lowest qualifying rarity,
        /// or 6 when no rune qualifies.
        /// </summary>
        public int GetRuneRarityByRuneWordRarity(int rawRuneID, int runeWordRarity, List<Common.RuneItem> runeList)
        {
            List<Common.RuneItem> runeItems = runeList.FindAll(x => x.isEquipped == false && x.rune.RuneID == rawRuneID && x.rune.Rarity >= runeWordRarity);
            if (runeItems == null)
                return -1;

            int result = 6;
            foreach (Common.RuneItem runeItem in runeItems)
            {
                result = (runeItem.rune.Rarity < result) ? runeItem.rune.Rarity : result;
            }

            return result;
        }

        /// <summary>
        /// Slots are numbered 0 to 5; returns the first rune word on the troop that includes the
        /// slot, or null.
        /// </summary>
        public RuneWord GetRuneWordByTroopAndSlot(Common.TroopItem troop, int slot)
        {
            if (troop == null || slot < 0 || slot > 5)
            {
                return null;
            }

            RuneWord result = troop.runeWords.Find(x => x.SlotRuneMap.ContainsKey(slot));

            return result;
        }

        /// <summary>
        /// Returns the slot's current rune, which is null for an empty slot as well as for an
        /// invalid troop or slot.
        /// </summary>
        public Common.RuneItem GetRuneItemByTroopAndSlot(Common.TroopItem troop, int slot)
        {
            if (troop == null || slot < 0 || slot > 5)
            {
                return null;
            }

            Common.RuneItem result = troop.runes[slot];

            return result;
        }

    }
}
