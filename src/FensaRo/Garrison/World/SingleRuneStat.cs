/*
 * Drives one attribute row made of a name text and a value text. The value is filled either from a
 * concrete attribute value or from a min/max range looked up by attribute ID, and by rarity where
 * one is given. Only the overload taking a RuneAttribute colors the value. The range variants set
 * text only, and UpdateRuneStat later rewrites the value text without touching its color.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data.Runes;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class SingleRuneStat : MonoBehaviour
    {
        [Header("UI Elements")]
        public Text RuneStatAttrName;
        public Text RuneStatAttrValue;

        /// <summary>
        /// Both texts stop being raycast targets, so the row does not catch pointer events meant
        /// for elements behind it.
        /// </summary>
        private void Awake()
        {
            NullCheck();
            RuneStatAttrName.raycastTarget = false;
            RuneStatAttrValue.raycastTarget = false;
        }

        /// <summary>
        /// Logs an error naming this object if either text reference is unassigned.
        /// </summary>
        private void NullCheck()
        {
            if (!RuneStatAttrName || !RuneStatAttrValue)
            {
                Debug.LogError("Rune Stat " + this.name + " is not initialized correctly!");
                return;
            }
        }

        /// <summary>
        /// --------------------------------------------
        /// Initialize Rune Stat with RuneAttribute
        /// </summary>
        /// <param name="singleStat">
        /// --------------------------------------------
        /// use when showing in inventory normal rune
        /// </param>
        public void InitRuneStat(RuneAttribute singleStat)
        {
            RuneStatAttrName.text = RunesManager.Instance.GetAttrNameShort(singleStat.AttrID);
            RuneStatAttrValue.text = RunesManager.Instance.GetAttrValue(singleStat);

            // Values within float.Epsilon of zero count as zero and show grey, negatives show red
            // and positives green, so -2 shows red and 0.5 shows green.
            if (Math.Abs(singleStat.Value) < float.Epsilon)
            {
                RuneStatAttrValue.color = Color.grey;
            }
            else if (singleStat.Value < 0)
            {
                RuneStatAttrValue.color = Color.red;
            }
            else
            {
                RuneStatAttrValue.color = Color.green;
            }
        }

        /// <summary>
        /// --------------------------------------------
        /// Initialize Rune Stat with RuneWordAttributeInfo
        /// </summary>
        /// <param name="singleAttr">
        /// --------------------------------------------
        /// use when showing in runes tavern (show rune word preview)
        /// </param>
        public void InitRuneStat(RuneWordAttrInfo singleAttr)
        {
            // The shown range runs from the attribute's lv0min to its lv4min, formatted according
            // to the attribute type found for its ID.
            RuneAttrType attrType = RunesManager.Instance.GetAttrTypeByID(singleAttr.runeWordAttr.attrid);
            RuneStatAttrName.text = RunesManager.Instance.GetAttrNameShort(singleAttr.runeWordAttr.attrid);
            RuneStatAttrValue.text = RunesManager.Instance.GetAttrValue((int)attrType, singleAttr.runeWordAttr.lv0min, singleAttr.runeWordAttr.lv4min);
        }

        /// <summary>
        /// --------------------------------------------
        /// Initialize Rune Stat with UNKNOWN VALUE in case of unidentified rune
        /// </summary>
        /// <param name="singleStat">
        /// --------------------------------------------
        /// use when showing in inventory unidentified rune
        /// which is supposed to be hidden before identify
        /// </param>
        public void InitUnknownRuneStatForUnidentified(RuneAttribute singleStat, int runeRarity)
        {
            RuneStatAttrName.text = RunesManager.Instance.GetAttrNameShort(singleStat.AttrID);
            // The range comes from the lv0 min and max of the rune word attribute entry matching
            // this attribute ID and rarity.
            RuneWordAttrInfo attrInfo = RunesManager.Instance.GetRuneWordAttrByAttrIDAndRarity(singleStat.AttrID, runeRarity);
            RuneAttrType attrType = RunesManager.Instance.GetAttrTypeByID(singleStat.AttrID);
            RuneStatAttrValue.text = RunesManager.Instance.GetAttrValue((int)attrType, attrInfo.runeWordAttr.lv0min, attrInfo.runeWordAttr.lv0max);
        }

        /// <summary>
        /// --------------------------------------------
        /// Initialize Rune Stat with UNKNOWN VALUE in case of upgrade
        /// </summary>
        /// <param name="singleStat">
        /// --------------------------------------------
        /// use when showing the value range a rune may reach after upgrade
        /// </param>
        public void InitUnknownRuneStatForUpgrade(RuneAttribute singleStat, int runeRarity, int currentRuneLevel)
        {
            RuneStatAttrName.text = RunesManager.Instance.GetAttrNameShort(singleStat.AttrID);
            RuneWordAttrInfo attrInfo = RunesManager.Instance.GetRuneWordAttrByAttrIDAndRarity(singleStat.AttrID, runeRarity);
            RuneAttrType attrType = RunesManager.Instance.GetAttrTypeByID(singleStat.AttrID);

            float lvMin = 0;
            float lvMax = 0;
            // The current level picks which column pair supplies the range, so level 2 reads
            // lv2min and lv2max. Level 5, and any level outside 1 to 4, logs an error and falls
            // back to the lv4 pair.
            switch (currentRuneLevel)
            {
                case 1:
                    lvMin = attrInfo.runeWordAttr.lv1min;
                    lvMax = attrInfo.runeWordAttr.lv1max;
                    break;
                case 2:
                    lvMin = attrInfo.runeWordAttr.lv2min;
                    lvMax = attrInfo.runeWordAttr.lv2max;
                    break;
                case 3:
                    lvMin = attrInfo.runeWordAttr.lv3min;
                    lvMax = attrInfo.runeWordAttr.lv3max;
                    break;
                case 4:
                    lvMin = attrInfo.runeWordAttr.lv4min;
                    lvMax = attrInfo.runeWordAttr.lv4max;
                    break;
                case 5:
                default:
                    Debug.LogError("RuneStat: Cannot upgrade a level 5 rune!");
                    lvMin = attrInfo.runeWordAttr.lv4min;
                    lvMax = attrInfo.runeWordAttr.lv4max;
                    break;
            }

            RuneStatAttrValue.text = RunesManager.Instance.GetAttrValue((int)attrType, lvMin, lvMax);
        }

        /// <summary>
        /// Rewrites only the value text, as when a merged total grows; the color set at creation
        /// stays.
        /// </summary>
        public void UpdateRuneStat(RuneAttribute newStat)
        {
            RuneStatAttrValue.text = RunesManager.Instance.GetAttrValue(newStat);
        }
    }
}
