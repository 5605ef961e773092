/*
 * Shows one rune word entry for a TavernRunesViewUI parent: its name, one slot per rune ID and a
 * marker on each slot that an unequipped inventory rune can fill. Each match is claimed and
 * removed from a local copy of the inventory, so one rune fills at most one slot. Clicking the
 * entry hands the word and this entry to the parent view and shows the selected frame.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data.Runes;
using FensaRo.Garrison.Manager;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class SingleRuneWord : MonoBehaviour
    {
        public Image BG;
        public Image[] RuneBGs;
        public Image[] RuneContents;
        public Image[] RuneIsOwned;
        public Image RuneWordSelected;

        public Text RuneWordName;

        private RuneImageObject _RuneImageAsset;
        private RuneWordInfo _MyRuneWord;
        private TavernRunesViewUI _ParentView;

        public void InitRuneWord(RuneWordInfo runeWord, TavernRunesViewUI parent)
        {
            _MyRuneWord = runeWord;
            _RuneImageAsset = parent.RuneImageAssets;
            _ParentView = parent;

            // If the word needs more runes than any slot array can hold, the method logs and
            // returns before the name or any slot is set.
            if (_MyRuneWord.runeIDs.Count > RuneBGs.Length ||
                _MyRuneWord.runeIDs.Count > RuneContents.Length ||
                _MyRuneWord.runeIDs.Count > RuneIsOwned.Length)
            {
                Debug.LogError("Runes count exceeds maximum limit.");
                return;
            }

            RuneWordName.text = LOC.TXT(runeWord.runeWord.wordname);

            // A copy of the inventory list is taken, so matched runes can be removed from it
            // without changing the list the manager returned.
            List<RuneItem> currentRunes = new List<RuneItem>(InventoryManager.Instance.GetAllRunes());
            int runeWordRarity = InventoryManager.Instance.GetRuneWordRarityByRuneWord(_MyRuneWord);
            List<long> foundUniqueIDs = new List<long>();

            for (int i = 0; i < _MyRuneWord.runeIDs.Count; i++)
            {
                RuneBGs[i].transform.gameObject.SetActive(true);
                RuneIsOwned[i].gameObject.SetActive(true);
                RuneContents[i].sprite = _RuneImageAsset.GetRuneSymbolFromRuneId(_MyRuneWord.runeIDs[i]);

                // A match must have the same RuneID, be unequipped and not be claimed by an
                // earlier slot. A word using one rune ID twice, with only one such rune owned,
                // marks only the first slot as owned.
                RuneItem findRune = currentRunes.Find(x => (x.rune.RuneID == _MyRuneWord.runeIDs[i] && !x.isEquipped && !foundUniqueIDs.Contains(x.rune.UniqueID)));

                if (findRune == null)
                {
                    RuneIsOwned[i].enabled = false;
                    RuneBGs[i].sprite = _RuneImageAsset.GetRuneBodyImgFromRarity(runeWordRarity);
                    // Unowned slots take their body from the rune word's rarity and keep the
                    // symbol's color at full alpha.
                    RuneContents[i].color = new Color(RuneContents[i].color.r, RuneContents[i].color.g, RuneContents[i].color.b, 1.0f);
                }
                else
                {
                    foundUniqueIDs.Add(findRune.rune.UniqueID);
                    RuneIsOwned[i].enabled = true;
                    int runeRarity = InventoryManager.Instance.GetRuneRarityByRuneWordRarity(_MyRuneWord.runeIDs[i], runeWordRarity, currentRunes);
                    RuneBGs[i].sprite = _RuneImageAsset.GetRuneBodyImgFromRarity(runeRarity);
                    RuneContents[i].color = Color.white;
                    // Removes from the copy the first rune with this ID and the rarity found
                    // above, so later slots and rarity lookups see the reduced list.
                    int index = currentRunes.FindIndex(o => o.rune.RuneID == _MyRuneWord.runeIDs[i] && o.rune.Rarity == runeRarity);
                    currentRunes.RemoveAt(index);
                }
            }

            // The loop runs up to RuneContents.Length and indexes RuneBGs and RuneIsOwned with the
            // same i to hide the unused slots.
            for (int i = _MyRuneWord.runeIDs.Count; i < RuneContents.Length; i++)
            {
                RuneBGs[i].transform.gameObject.SetActive(false);
                RuneIsOwned[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Does nothing until InitRuneWord has set the parent view.
        /// </summary>
        public void ClickThisRuneWord()
        {
            if (_ParentView != null)
            {
                _ParentView.ShowRuneWordInfo(_MyRuneWord, this);
                ToggleSelected(true);
            }
        }

        public void ToggleSelected(bool isSelected)
        {
            RuneWordSelected.gameObject.SetActive(isSelected);
        }
    }
}
