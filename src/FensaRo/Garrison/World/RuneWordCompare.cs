/*
 * Fills a side-by-side comparison panel. The left side shows the runes and summed stats taken from
 * a list of rune words and loose rune items, and the right side shows a target rune word's runes
 * and attribute ranges. InitRuneSprites must run first, because every slot image is drawn from the
 * sprite assets it stores. InitRuneWordCompare rebuilds both stat lists from scratch and merges
 * left-side attributes that map to the same combined ID into one row. It then orders both lists
 * with SortDetailedRuneAttrs, wires the confirm and cancel actions and shows the panel; the back
 * button later runs the cancel action stored by that call.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data.Runes;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class RuneWordCompare : MonoBehaviour
    {
        public Text BeforeRuneName;
        public Text AfterRuneName;
        /// <summary>
        /// Each slot's background image; its parent object is the slot that gets shown or hidden,
        /// and index i here matches index i of BeforeRuneContents.
        /// </summary>
        public Image[] BeforeRuneBGs;
        public Image[] BeforeRuneContents;
        /// <summary>
        /// Flat list holding five stars per slot: slot n owns indices n*5 to n*5+4, so slot 2 uses
        /// stars 10 through 14.
        /// </summary>
        public Image[] BeforeRuneStars;
        public Transform BeforeRuneStatParent;
        public Image[] AfterRuneBGs;
        public Image[] AfterRuneContents;
        public Transform AfterRuneStatParent;

        public Button ConfirmButton;
        public Button BackButton;

        [Header("UI Prefabs")]
        public GameObject SingleRuneInfo;


        /// <summary>
        /// Set by each InitRuneWordCompare call and invoked by OnBackButtonClicked.
        /// </summary>
        private UnityAction _onCancelButtonAction;
        private RuneImageObject RuneSpriteAssets;

        /// <summary>
        /// Running total per combined attribute ID for the left side, so a later attribute with the
        /// same combined ID adds to the value already shown.
        /// </summary>
        private Dictionary<int, float> _BeforeRuneStatsCombined = new Dictionary<int, float>();
        /// <summary>
        /// Left-side stat row per combined attribute ID, used to rewrite a row in place when totals
        /// change and to order rows in SortDetailedRuneAttrs.
        /// </summary>
        private Dictionary<int, SingleRuneStat> _BeforeDetailedRuneStats = new Dictionary<int, SingleRuneStat>();
        /// <summary>
        /// Right-side stat row keyed by the rune word's raw attribute ID rather than the combined
        /// one; these keys are what SortDetailedRuneAttrs matches against.
        /// </summary>
        private Dictionary<int, SingleRuneStat> _AfterDetailedRuneStats = new Dictionary<int, SingleRuneStat>();

        public void InitRuneSprites(RuneImageObject runeImageObject)
        {
            RuneSpriteAssets = runeImageObject;
        }

        /// <summary>
        /// Rebuilds the whole panel for a new comparison. runeCount is one slot counter shared by
        /// the rune-word loop and the loose-item loop, so slots fill in order: first the runes
        /// socketed in each rune word, then the loose items.
        /// </summary>
        public void InitRuneWordCompare(List<RuneWord> beforeRuneWords, List<RuneItem> beforeRuneItems, RuneWordInfo afterRuneWord, UnityAction confirmAction, UnityAction cancelAction, string troopName)
        {
            // Clearing the dictionaries and destroying the old rows under both parents keeps rows
            // from an earlier call from mixing into this one.
            _BeforeDetailedRuneStats.Clear();
            _AfterDetailedRuneStats.Clear();
            _BeforeRuneStatsCombined.Clear();

            foreach (Transform child in BeforeRuneStatParent)
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in AfterRuneStatParent)
            {
                Destroy(child.gameObject);
            }

            // The right-side name is set before any left-side work, so it is already filled if the
            // left side stops early.
            AfterRuneName.text = LOC.TXT(afterRuneWord.runeWord.wordname);

            int runeCount = 0;
            // With several rune words, each one found overwrites BeforeRuneName, so the last found
            // name is the one shown.
            for (int i = 0; i < beforeRuneWords.Count; i++)
            {
                RuneWordInfo beforeRuneWord = RunesManager.Instance.GetRuneWordInfoByID(beforeRuneWords[i].RuneWordID);
                if (beforeRuneWord != null)
                {
                    BeforeRuneName.text = LOC.TXT(beforeRuneWord.runeWord.wordname);
                }

                foreach (KeyValuePair<int, long[]> variable in beforeRuneWords[i].SlotRuneMap)
                {
                    BeforeRuneBGs[runeCount].transform.parent.gameObject.SetActive(true);
                    // The second entry of each slot's array is used as the rune's unique ID for
                    // the inventory lookup.
                    RuneItem slotRune = InventoryManager.Instance.GetRuneByUniqueId(variable.Value[1]);
                    BeforeRuneBGs[runeCount].sprite = RuneSpriteAssets.GetRuneBodyImgFromRarity(slotRune.rune.Rarity);
                    BeforeRuneContents[runeCount].sprite = RuneSpriteAssets.GetRuneSymbolFromRuneId(slotRune.rune.RuneID);

                    // Runes socketed in a rune word show no level, so all five stars of this slot
                    // are hidden.
                    for (int j = 0; j < 5; j++)
                    {
                        BeforeRuneStars[runeCount * 5 + j].gameObject.SetActive(false);
                    }

                    runeCount++;
                }

                foreach (RuneAttribute attr in beforeRuneWords[i].GetAttributes())
                {
                    //Combine attributes
                    int combinedAttrID = RunesManager.Instance.GetCombinedAttrID(attr.AttrID);
                    // Example: two attributes mapping to one combined ID with values 5 and 3 give
                    // one row. The first creates it showing 5, and the second raises the total to
                    // 8 and rewrites the row with the combined ID, the second attribute's Points
                    // and the sum.
                    if (_BeforeRuneStatsCombined.ContainsKey(combinedAttrID))
                    {
                        _BeforeRuneStatsCombined[combinedAttrID] += attr.Value;
                        RuneAttribute tempCombinedAttr = new RuneAttribute()
                        {
                            AttrID = combinedAttrID,
                            Points = attr.Points,
                            Value = _BeforeRuneStatsCombined[combinedAttrID]
                        };
                        _BeforeDetailedRuneStats[combinedAttrID].UpdateRuneStat(tempCombinedAttr);
                    }
                    else
                    {
                        //don't show the deprecated attributes
                        int testCombinedAttrID = RunesManager.Instance.GetCombinedAttrID(attr.AttrID);
                        // Combined IDs above MoveSpeed are skipped and never stored, so any later
                        // attribute with that ID also lands here and is skipped again.
                        if (testCombinedAttrID > (int)RuneAttrType.MoveSpeed)
                            continue;

                        GameObject newStatObj = Instantiate(SingleRuneInfo);
                        SingleRuneStat newStat = newStatObj.GetComponent<SingleRuneStat>();
                        if (newStat)
                        {
                            // The row is first drawn from the original attribute, while both
                            // dictionaries are keyed by the combined ID.
                            newStat.InitRuneStat(attr);
                            newStat.transform.SetParent(BeforeRuneStatParent, false);
                            _BeforeDetailedRuneStats.Add(combinedAttrID, newStat);
                            _BeforeRuneStatsCombined.Add(combinedAttrID, attr.Value);
                        }
                    }
                }
            }

            // Loose rune items continue from the slot index the rune words left off at and merge
            // their attributes into the same running totals.
            for (int i = 0; i < beforeRuneItems.Count; i++)
            {
                BeforeRuneBGs[runeCount].transform.parent.gameObject.SetActive(true);
                BeforeRuneBGs[runeCount].sprite = RuneSpriteAssets.GetRuneBodyImgFromRarity(beforeRuneItems[i].rune.Rarity);
                BeforeRuneContents[runeCount].sprite = RuneSpriteAssets.GetRuneSymbolFromRuneId(beforeRuneItems[i].rune.RuneID);

                foreach (RuneAttribute attr in beforeRuneItems[i].rune.GetAttributes())
                {
                    //Combine attributes
                    int combinedAttrID = RunesManager.Instance.GetCombinedAttrID(attr.AttrID);
                    if (_BeforeRuneStatsCombined.ContainsKey(combinedAttrID))
                    {
                        _BeforeRuneStatsCombined[combinedAttrID] += attr.Value;
                        RuneAttribute tempCombinedAttr = new RuneAttribute()
                        {
                            AttrID = combinedAttrID,
                            Points = attr.Points,
                            Value = _BeforeRuneStatsCombined[combinedAttrID]
                        };
                        _BeforeDetailedRuneStats[combinedAttrID].UpdateRuneStat(tempCombinedAttr);
                    }
                    else
                    {
                        //don't show the deprecated attributes
                        if (combinedAttrID > (int)RuneAttrType.MoveSpeed)
                            continue;

                        GameObject newStatObj = Instantiate(SingleRuneInfo);
                        SingleRuneStat newStat = newStatObj.GetComponent<SingleRuneStat>();
                        if (newStat)
                        {
                            newStat.InitRuneStat(attr);
                            newStat.transform.SetParent(BeforeRuneStatParent, false);
                            _BeforeDetailedRuneStats.Add(combinedAttrID, newStat);
                            _BeforeRuneStatsCombined.Add(combinedAttrID, attr.Value);
                        }
                    }
                }

                // If the star array cannot hold five stars for this slot, the method logs and
                // returns, so the remaining items, the right side, the buttons and the panel
                // activation are not set up.
                if (BeforeRuneStars.Length < (runeCount + 1) * 5)
                {
                    Debug.LogError("Not enough star images.");
                    return;
                }
                for (int j = 0; j < 5; j++)
                {
                    BeforeRuneStars[runeCount * 5 + j].gameObject.SetActive(true);
                    // Stars below the rune's Level use the active sprite: Level 3 gives stars 0 to
                    // 2 active and 3 to 4 inactive.
                    if (j < beforeRuneItems[i].rune.Level)
                    {
                        BeforeRuneStars[runeCount * 5 + j].sprite = RuneSpriteAssets.RarityStarActive;
                    }
                    else
                    {
                        BeforeRuneStars[runeCount * 5 + j].sprite = RuneSpriteAssets.RarityStarInactive;
                    }
                }

                runeCount++;
            }

            // Slots past the last filled one are hidden, so a shorter comparison shows no
            // leftovers from a previous one.
            for (int i = runeCount; i < BeforeRuneBGs.Length; i++)
            {
                BeforeRuneBGs[i].transform.parent.gameObject.SetActive(false);
            }

            // Sorting runs only after every left row exists, merged rows included.
            SortDetailedRuneAttrs(_BeforeDetailedRuneStats);

            for (int i = 0; i < afterRuneWord.runeIDs.Count; i++)
            {
                AfterRuneBGs[i].transform.parent.gameObject.SetActive(true);
                AfterRuneContents[i].sprite = RuneSpriteAssets.GetRuneSymbolFromRuneId(afterRuneWord.runeIDs[i]);
                // The right side is built from rune IDs rather than rune items, so each
                // background's rarity is derived from the target rune word's rarity for that rune
                // ID.
                AfterRuneBGs[i].sprite = RuneSpriteAssets.GetRuneBodyImgFromRarity(InventoryManager.Instance.GetRawRuneRarityByRuneWordRarity(afterRuneWord.runeIDs[i], InventoryManager.Instance.GetRuneWordRarityByRuneWord(afterRuneWord)));
            }

            for (int i = afterRuneWord.runeIDs.Count; i < AfterRuneBGs.Length; i++)
            {
                AfterRuneBGs[i].transform.parent.gameObject.SetActive(false);
            }

            List<RuneWordAttrInfo> wordAttrs = InventoryManager.Instance.GetRuneWordAttrsByRuneWord(afterRuneWord);

            foreach (var wordAttr in wordAttrs)
            {
                // Null entries and attributes whose combined ID is above MoveSpeed are left out,
                // the same filter the left side uses.
                if (wordAttr == null)
                    continue;

                int combinedAttrID = RunesManager.Instance.GetCombinedAttrID(wordAttr.runeWordAttr.attrid);
                if (combinedAttrID > (int)RuneAttrType.MoveSpeed)
                    continue;

                GameObject newStatObj = Instantiate(SingleRuneInfo);
                SingleRuneStat newStat = newStatObj.GetComponent<SingleRuneStat>();
                if (newStat)
                {
                    newStat.InitRuneStat(wordAttr);
                    newStat.transform.SetParent(AfterRuneStatParent, false);
                    _AfterDetailedRuneStats.Add(wordAttr.runeWordAttr.attrid, newStat);
                }
            }

            SortDetailedRuneAttrs(_AfterDetailedRuneStats);

            // Removing old listeners first keeps repeated calls from stacking confirm actions; a
            // click hides the panel before running confirmAction.
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(() =>
            {
                gameObject.SetActive(false);
                confirmAction();
            });
            _onCancelButtonAction = cancelAction;
            // The panel is shown only after both sides and both actions are in place.
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the panel and runs the cancel action stored by the last InitRuneWordCompare call.
        /// </summary>
        public void OnBackButtonClicked()
        {
            gameObject.SetActive(false);
            _onCancelButtonAction();
        }

        /// <summary>
        /// Moves the rows for a fixed list of attribute types to the top, in this order; index only
        /// advances for types that are present, so missing ones leave no gap. Example: with only
        /// AttackPower and HitPoints present, AttackPower goes to sibling index 0 and HitPoints to
        /// 1, and all other rows keep their relative order below them.
        /// </summary>
        private void SortDetailedRuneAttrs(Dictionary<int, SingleRuneStat> runeStats)
        {
            int index = 0;
            if (runeStats.ContainsKey((int)RuneAttrType.CritChance))
            {
                runeStats[(int)RuneAttrType.CritChance].transform.SetSiblingIndex(index);
                index++;
            }
            if (runeStats.ContainsKey((int)RuneAttrType.CritDamagePct))
            {
                runeStats[(int)RuneAttrType.CritDamagePct].transform.SetSiblingIndex(index);
                index++;
            }
            if (runeStats.ContainsKey((int)RuneAttrType.AttackPower))
            {
                runeStats[(int)RuneAttrType.AttackPower].transform.SetSiblingIndex(index);
                index++;
            }
            if (runeStats.ContainsKey((int)RuneAttrType.Defense))
            {
                runeStats[(int)RuneAttrType.Defense].transform.SetSiblingIndex(index);
                index++;
            }
            if (runeStats.ContainsKey((int)RuneAttrType.HitPoints))
            {
                runeStats[(int)RuneAttrType.HitPoints].transform.SetSiblingIndex(index);
                index++;
            }
            if (runeStats.ContainsKey((int)RuneAttrType.DamageToClassesPct))
            {
                runeStats[(int)RuneAttrType.DamageToClassesPct].transform.SetSiblingIndex(index);
                index++;
            }
            if (runeStats.ContainsKey((int)RuneAttrType.DamageToClassesExtra))
            {
                runeStats[(int)RuneAttrType.DamageToClassesExtra].transform.SetSiblingIndex(index);
                index++;
            }
            if (runeStats.ContainsKey((int)RuneAttrType.Immune_Frozen))
            {
                runeStats[(int)RuneAttrType.Immune_Frozen].transform.SetSiblingIndex(index);
                index++;
            }
        }
    }
}
