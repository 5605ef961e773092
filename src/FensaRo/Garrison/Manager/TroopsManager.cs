/*
 * Loads the troop table from a data file and answers lookups on it by item id, type, name and
 * level. Load wraps each row in a TroopInfo whose type is the row's item id cast to ItemIDRef, and
 * keeps the raw rows in a second list. Attack range starts at 0 for every troop until
 * UpdateAttackRange sets it for every level of one item id. Static helpers classify a troop type
 * or a troop's role without needing an instance.
 */
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

using System;
using System.Collections.Generic;
using System.IO;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;
using FensaRo.Utils;

namespace FensaRo.Garrison.Manager
{
    public class TroopsManager : GarrisonSingleton<TroopsManager>
    {
        /// <summary>
        /// Holds the wrapped troops; m_troopsElements holds the same rows in the same order.
        /// </summary>
        List <TroopInfo> m_troops = new List<TroopInfo>();
        List <Info_TroopsElement> m_troopsElements = new List<Info_TroopsElement>();
    
        public static TroopsManager Create(string path)
        {
            // The singleton is set before loading and cleared if loading fails.
            _this = new TroopsManager();

            if (!_this.Load(path))
            {
                Debug.LogError("Failed to initialize TroopsManager");
                _this = null;
                return null;
            }

            return _this;
        }

        bool Load(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
                return false;
            }

            try 
            {
                // With the encryption setting on, the file is read as bytes and decompressed;
                // otherwise it is read as plain text.
                string text = GameSettings.Instance.UseEncryption ? NMCompress.Decompress(File.ReadAllBytes(path)) : File.ReadAllText(path);
                Info_TroopsElement[] infoArray = JsonHelper.FromJson<Info_TroopsElement>(text);
                foreach (Info_TroopsElement troop in infoArray)
                {
                    TroopInfo troopInfo = new TroopInfo {
                        element = troop,
                        attackRange = 0,
                        troopType = (ItemIDRef)troop.itemid,
                    };
                    m_troops.Add(troopInfo);
                    m_troopsElements.Add(troop);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to load info_troops.json: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the raw row rather than the TroopInfo wrapper, and null when no row matches.
        /// </summary>
        public Info_TroopsElement GetTroopElementByIdAndLevel(int itemId, int level)
        {
            return m_troopsElements.Find(o => o.itemid == itemId && o.lvl == level);
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by callers change this manager's data.
        /// </summary>
        public List <TroopInfo> GetTroops()
        {
            return m_troops;
        }

        public List<TroopInfo> GetTroopsByItemId(int itemId)
        {
            // Compares the type cast back to int, which equals the row's item id.
            return m_troops.FindAll(o => (int)o.troopType  == itemId);
        }

        public List<TroopInfo> GetTroopsByType(ItemIDRef type)
        {
            return m_troops.FindAll(o => o.troopType == type);
        }

        /// <summary>
        /// Each Find returns the first matching row in file order, or null if there is none.
        /// </summary>
        public TroopInfo GetTroopByTypeAndLevel(ItemIDRef type, int level)
        {
            return m_troops.Find(o => o.troopType == type && o.element.lvl == level);
        }

        public TroopInfo GetTroopByItemIdAndLevel(int itemId, int level)
        {
            return m_troops.Find(o => (int)o.troopType == itemId  && o.element.lvl == level);
        }

        public TroopInfo GetTroopByNameAndLevel(string name, int level)
        {
            return m_troops.Find(o => o.element.name == name && o.element.lvl == level);
        }

        /// <summary>
        /// The range is set on every level of the given item id at once.
        /// </summary>
        public void UpdateAttackRange(int itemId, float attackRange)
        {
            List<TroopInfo> troops = GetTroopsByItemId(itemId);
            foreach (TroopInfo troop in troops)
            {
                troop.attackRange = attackRange;
            }
        }

        public static bool CanTroopTypeHeal(ItemIDRef troopType)
        {
            return (troopType==ItemIDRef.CLERIC || troopType == ItemIDRef.DIVINER || troopType == ItemIDRef.BEACON || troopType == ItemIDRef.DARKWITCH);
        }

        /// <summary>
        /// Every type except the three listed counts as able to attack, including types not covered
        /// by the other helpers.
        /// </summary>
        public static bool CanTroopTypeAttack(ItemIDRef troopType)
        {
            return !(troopType==ItemIDRef.CLERIC || troopType == ItemIDRef.RESOURCEPOINT || troopType == ItemIDRef.CASTLE);
        }

        /// <summary>
        /// Classifies by type, while isTroopRoleBuilding checks the role column of the row.
        /// </summary>
        public static bool IsTroopTypeABuilding(ItemIDRef troopType)
        {
            return (troopType == ItemIDRef.CASTLE || troopType == ItemIDRef.DEFENSETOWER || troopType == ItemIDRef.RESOURCEPOINT);
        }

        public static bool isTroopRoleTank(TroopItem troopItem)
        {
            return (troopItem.troopInfo.element.role == (int) TroopRoleType.Tank);
        }
        /// <summary>
        /// Both ranged and melee DPS roles count as DPS.
        /// </summary>
        public static bool isTroopRoleDPS(TroopItem troopItem)
        {
            return (troopItem.troopInfo.element.role == (int) TroopRoleType.RangedDPS || troopItem.troopInfo.element.role == (int) TroopRoleType.MeleeDPS);
        }
        public static bool isTroopRoleSupport(TroopItem troopItem)
        {
            return (troopItem.troopInfo.element.role == (int) TroopRoleType.Support);
        }
        public static bool isTroopRoleBuilding(TroopItem troopItem)
        {
            return (troopItem.troopInfo.element.role == (int) TroopRoleType.Building);
        }
    }
}
