/*
 * Inventory entries for the player's items. Each derives from InventoryItem, which reads the item
 * id and type through its ItemInfo. Rune, raw rune, fragment, troop and spell entries each add
 * their own payload. TroopItem also holds the stats that runes and rune words change. Its two
 * UpdateTroopInfo overloads look up each attribute's type through the RunesManager singleton, then
 * add or subtract the attribute value on troopInfo's element and leave troopInfoBase untouched.
 * isAdd selects adding or subtracting.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Data.Runes;
using FensaRo.Garrison.Manager;
namespace FensaRo.Garrison.Common
{
        /// <summary>
        /// Base for every inventory entry; the ItemId and ItemType shortcuts both read through
        /// itemInfo, so it must be assigned before either is used.
        /// </summary>
        [Serializable]
        public class InventoryItem
        {
            public ItemInfo itemInfo;

            public int ItemId
            {
                get
                {
                    // Reads the id from the item table element; this throws NullReferenceException
                    // if itemInfo or its element is null.
                    return itemInfo.element.itemid;
                }
            }

            public ItemType ItemType
            {
                get
                {
                    return itemInfo.itemType;
                }
            }
        }

        [Serializable]
        public class RawRunesItem : InventoryItem
        {
            public RawRunesContainer rawRunes;
            public bool isNew;
        }

        [Serializable]
        public class RuneItem : InventoryItem
        {
            #region Rune

            public Rune rune;

            #endregion
            public bool isEquipped;

            public bool isNew;
        }

        [Serializable]
        public class FragmentItem : InventoryItem
        {
            // Quantity
            public int quantity;

            // Fragment
            public FragmentInfo fragmentInfo;
        }


        /// <summary>
        /// Troop entry; Name and TroopType read from troopInfo, the copy whose stats
        /// UpdateTroopInfo changes, not from troopInfoBase.
        /// </summary>
        [Serializable]
        public class TroopItem : InventoryItem
        {
            public string Name
            {
                get
                {
                    return troopInfo.element.name;
                }
            }

            public ItemIDRef TroopType
            {
                get
                {
                    return troopInfo.troopType;
                }
            }

            // Level
            public int level;
            public RuneItem[] runes;

            public List<FensaRo.Garrison.Data.Runes.RuneWord> runeWords;
            public string fragments;

            // Troop
            public TroopInfo troopInfoBase;
            /// <summary>
            /// Working stats: UpdateTroopInfo changes atk, healing, critchance, critdmgpct, def and
            /// hp on this element in place.
            /// </summary>
            public TroopInfo troopInfo;

            public System.Collections.Generic.List<SkillInfo> skills;

            #region Methods

            /// <summary>
            /// Adds each attribute of the rune to the matching stat of troopInfo.element when isAdd
            /// is true, and subtracts it when false. Flat values are floored to an int first, so
            /// 12.7 attack gives +12 or -12. The switch has no default, so attribute types it does
            /// not list leave every stat unchanged. The RuneWord overload repeats this switch, so a
            /// change here needs the same change there.
            /// </summary>
            public void UpdateTroopInfo(RuneItem runeItem, bool isAdd)
            {
                // Each attribute carries an AttrID and a float Value; only the type looked up from
                // the id decides which stat changes.
                foreach (var runeAttribute in runeItem.rune.GetAttributes())
                {
                    switch (GarrisonSingleton<RunesManager>.Instance.GetAttrTypeByID(runeAttribute.AttrID))
                    {
                        case RuneAttrType.AttackPower:
                            troopInfo.element.atk += isAdd ? Mathf.FloorToInt(runeAttribute.Value) : -Mathf.FloorToInt(runeAttribute.Value);
                            break;

                        case RuneAttrType.AttackPowerPct:
                            // Percent types take a fraction of the stat's current value, which
                            // already includes earlier changes: atk 100 with value 0.1 adds
                            // floor(10) = 10, giving 110.
                            troopInfo.element.atk += isAdd ? Mathf.FloorToInt(troopInfo.element.atk * runeAttribute.Value) : -Mathf.FloorToInt(troopInfo.element.atk * runeAttribute.Value);
                            break;

                        case RuneAttrType.Healing:
                            // A troop whose healing is approximately zero gets +0, so runes never
                            // give healing to a troop that has none; HealingPct follows the same
                            // rule.
                            troopInfo.element.healing += Mathf.Approximately(troopInfo.element.healing, 0) ? 0 : isAdd ? Mathf.FloorToInt(runeAttribute.Value) : -Mathf.FloorToInt(runeAttribute.Value);
                            break;

                        case RuneAttrType.HealingPct:
                            troopInfo.element.healing += Mathf.Approximately(troopInfo.element.healing, 0) ? 0 : isAdd ? Mathf.FloorToInt(troopInfo.element.healing * runeAttribute.Value) : -Mathf.FloorToInt(troopInfo.element.healing * runeAttribute.Value);
                            break;

                        case RuneAttrType.CritChance:
                            // Crit chance and crit damage percent take the raw float value, with
                            // no flooring.
                            troopInfo.element.critchance += isAdd ? runeAttribute.Value : -runeAttribute.Value;
                            break;

                        case RuneAttrType.CritDamageExtra:
                            // CritDamageExtra is matched but changes no stat.
                            break;

                        case RuneAttrType.CritDamagePct:
                            troopInfo.element.critdmgpct += isAdd ? runeAttribute.Value : -runeAttribute.Value;
                            break;

                        case RuneAttrType.Defense:
                            troopInfo.element.def += isAdd ? Mathf.FloorToInt(runeAttribute.Value) : -Mathf.FloorToInt(runeAttribute.Value);
                            break;

                        case RuneAttrType.DefensePct:
                            troopInfo.element.def += isAdd ? Mathf.FloorToInt(troopInfo.element.def * runeAttribute.Value) : -Mathf.FloorToInt(troopInfo.element.def * runeAttribute.Value);
                            break;

                        case RuneAttrType.HitPoints:
                            troopInfo.element.hp += isAdd ? Mathf.FloorToInt(runeAttribute.Value) : -Mathf.FloorToInt(runeAttribute.Value);
                            break;

                        case RuneAttrType.HitPointsPct:
                            // Hit points follow the same pattern as attack and defense: flat
                            // values are floored, and percents are taken of the current hp.
                            troopInfo.element.hp += isAdd ? Mathf.FloorToInt(troopInfo.element.hp * runeAttribute.Value) : -Mathf.FloorToInt(troopInfo.element.hp * runeAttribute.Value);
                            break;
                    }
                }
            }

            /// <summary>
            /// Makes the same stat changes as the RuneItem overload, but the attributes come from
            /// the rune word itself.
            /// </summary>
            public void UpdateTroopInfo(RuneWord runeWord, bool isAdd)
            {
                foreach (var runeAttribute in runeWord.GetAttributes())
                {
                    switch (GarrisonSingleton<RunesManager>.Instance.GetAttrTypeByID(runeAttribute.AttrID))
                    {
                        case RuneAttrType.AttackPower:
                            troopInfo.element.atk += isAdd ? Mathf.FloorToInt(runeAttribute.Value) : -Mathf.FloorToInt(runeAttribute.Value);
                            break;

                        case RuneAttrType.AttackPowerPct:
                            troopInfo.element.atk += isAdd ? Mathf.FloorToInt(troopInfo.element.atk * runeAttribute.Value) : -Mathf.FloorToInt(troopInfo.element.atk * runeAttribute.Value);
                            break;

                        case RuneAttrType.Healing:
                            troopInfo.element.healing += Mathf.Approximately(troopInfo.element.healing, 0) ? 0 : isAdd ? Mathf.FloorToInt(runeAttribute.Value) : -Mathf.FloorToInt(runeAttribute.Value);
                            break;

                        case RuneAttrType.HealingPct:
                            troopInfo.element.healing += Mathf.Approximately(troopInfo.element.healing, 0) ? 0 : isAdd ? Mathf.FloorToInt(troopInfo.element.healing * runeAttribute.Value) : -Mathf.FloorToInt(troopInfo.element.healing * runeAttribute.Value);
                            break;

                        case RuneAttrType.CritChance:
                            troopInfo.element.critchance += isAdd ? runeAttribute.Value : -runeAttribute.Value;
                            break;

                        case RuneAttrType.CritDamageExtra:
                            break;

                        case RuneAttrType.CritDamagePct:
                            troopInfo.element.critdmgpct += isAdd ? runeAttribute.Value : -runeAttribute.Value;
                            break;

                        case RuneAttrType.Defense:
                            troopInfo.element.def += isAdd ? Mathf.FloorToInt(runeAttribute.Value) : -Mathf.FloorToInt(runeAttribute.Value);
                            break;

                        case RuneAttrType.DefensePct:
                            troopInfo.element.def += isAdd ? Mathf.FloorToInt(troopInfo.element.def * runeAttribute.Value) : -Mathf.FloorToInt(troopInfo.element.def * runeAttribute.Value);
                            break;

                        case RuneAttrType.HitPoints:
                            troopInfo.element.hp += isAdd ? Mathf.FloorToInt(runeAttribute.Value) : -Mathf.FloorToInt(runeAttribute.Value);
                            break;

                        case RuneAttrType.HitPointsPct:
                            troopInfo.element.hp += isAdd ? Mathf.FloorToInt(troopInfo.element.hp * runeAttribute.Value) : -Mathf.FloorToInt(troopInfo.element.hp * runeAttribute.Value);
                            break;
                    }
                }
            }

            #endregion
        }

        [Serializable]
        public class SpellItem : InventoryItem
        {
            public SpellInfo spellInfo;
        }
}
