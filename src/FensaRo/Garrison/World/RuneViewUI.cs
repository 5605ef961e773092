/*
 * Builds and maintains the rune inventory screen: an unidentified section with one raw-rune card
 * per rarity, and an identified section of rune cards padded with empty filler cards. ReloadRunes
 * rebuilds both sections from InventoryManager and keeps the previous selection by unique ID or
 * rarity. It then reapplies the current filter tab, which re-clicks the selected card so the forge
 * panel refreshes. Identified and filler cards are pooled in stacks and reused across reloads,
 * while raw-rune cards are destroyed and recreated. Clicking a card records it as selected, hands
 * it to the forge controller and updates highlights in both sections and in the parent view.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class RuneViewUI : ScreenElement
    {
        [Header("Rune Inventory")]
        public Transform IdentifiedInventoryParent;
        public Transform UnidentifiedInventoryParent;

        [Header("Rune Filtering")]
        public UnityEngine.UI.Button[] RuneFilterTabs;

        /// <summary>
        /// Current ordering of the identified cards; it is kept across reloads and advanced only by
        /// a manual sort press.
        /// </summary>
        SortMethod _CurrentSortMethod;

        [Header("Prefabs")]
        public RuneItemCard runeCardPrefab;
        public GameObject EmptyInventoryRunePrefab;

        [Header("Object References")]
        public TavernRunesViewUI ParentRuneView;
        public RuneActionUI RuneActionController;
        public RuneForgeUI RuneForgeController;

        /// <summary>
        /// Card last clicked; it may be an identified card or a raw-rune card, and it is null after
        /// an equipped rune is clicked.
        /// </summary>
        [HideInInspector] RuneItemCard _selectedItemCard;

        int category;

        [Header("Art Assets")]
        public RuneImageObject RuneImageAssets;

        /// <summary>
        /// Hidden, detached identified cards that CreateRuneCard reuses before it instantiates new
        /// ones.
        /// </summary>
        Stack<RuneItemCard> itemCardBuff = new Stack<RuneItemCard>();
        /// <summary>
        /// Live identified cards; after SortRuneCard, their list order is also their sibling order
        /// under IdentifiedInventoryParent.
        /// </summary>
        List<RuneItemCard> identifiedItemCards = new List<RuneItemCard>();

        /// <summary>
        /// Raw-rune cards are not pooled: each load destroys the children of
        /// UnidentifiedInventoryParent and rebuilds this list.
        /// </summary>
        List<RuneItemCard> unidentifiedItemCards = new List<RuneItemCard>();

        /// <summary>
        /// Pool and live list for the filler cards that follow the identified runes.
        /// </summary>
        Stack<GameObject> emptyCardBuff = new Stack<GameObject>();
        List<GameObject> emptyItemCards = new List<GameObject>();


        /// <summary>
        /// The identified section is padded to this many slots: 12 runes get 18 filler cards, and
        /// 30 or more runes get none.
        /// </summary>
        const int MAX_EMPTY_CARDS = 30;
        private RuneType _currentFilterTabRuneType;

        /// <summary>
        /// The defaults are set before ReloadRunes because the reload sorts with the current method
        /// and reapplies the current tab.
        /// </summary>
        public void InitRuneView()
        {
            _CurrentSortMethod = SortMethod.RARITY_HIGH_THEN_LEVEL_HIGHFIRST;
            _currentFilterTabRuneType = RuneType.All;
            ReloadRunes();

            RuneForgeController.InitForge(this);
        }

        public void CloseRuneViewPopups()
        {
            RuneActionController.ClosePages();
        }

        /// <summary>
        /// Reapplying the tab after the rebuild filters the new cards and re-clicks the restored
        /// selection.
        /// </summary>
        public void ReloadRunes()
        {
            LoadRunes();

            OnRuneFilterTabPressed((int)_currentFilterTabRuneType);
        }

        /// <summary>
        /// Remembers the selection, returns identified and filler cards to their pools, destroys
        /// the raw-rune cards, rebuilds both sections, sorts, pads with fillers and then restores
        /// the selection.
        /// </summary>
        void LoadRunes()
        {
            // Clear Selected
            long oldSelectedUniqueID = -1;
            int oldSelectedRarity = -1;
            // A selected identified card is remembered by its rune's unique ID and a raw-rune card
            // by its rarity; -1 means there is nothing to restore.
            if (_selectedItemCard)
            {
                if (_selectedItemCard.MyRuneItem != null)
                {
                    oldSelectedUniqueID = _selectedItemCard.MyRuneItem.rune.UniqueID;
                }
                else
                {
                    oldSelectedRarity = _selectedItemCard.MyRawRuneRarity;
                }
            }

            // Clear Identify Section;
            foreach (RuneItemCard itemCard in identifiedItemCards)
            {
                itemCardBuff.Push(itemCard);
                itemCard.gameObject.SetActive(false);
                // Detaching pooled cards keeps ShowAllRunes, which activates every child of
                // IdentifiedInventoryParent, from showing them again.
                itemCard.transform.SetParent(null, false);
            }
            identifiedItemCards.Clear();

            foreach (GameObject emptyCard in emptyItemCards)
            {
                emptyCardBuff.Push(emptyCard.gameObject);
                emptyCard.SetActive(false);
                emptyCard.transform.SetParent(null, false);
            }
            emptyItemCards.Clear();

            // Clear Unidentified Section
            foreach (Transform c in UnidentifiedInventoryParent)
            {
                // This also removes the fillers created for empty rarities, which are not tracked
                // in any list.
                Destroy(c.gameObject);
            }
            unidentifiedItemCards.Clear();

            // Setup Unidentified Section
            Dictionary<int, List<RawRunesItem>> rawRunesDict = GarrisonSingleton<InventoryManager>.Instance.GetAllRawRunes();
            int totalRarityCard = 0;

            Stack<RuneItemCard> tempCards = new Stack<RuneItemCard>(); // For ordering

            // Only rarities with at least one raw rune get a card, and its amount is the sum of
            // rawRunes over all items of that rarity; items holding 2 and 3 raw runes give 5.
            foreach (int rarity in rawRunesDict.Keys)
            {
                if (rawRunesDict[rarity].Count > 0)
                {
                    int totalRawRunesForRarity = 0;
                    foreach (RawRunesItem rawRunesItem in rawRunesDict[rarity])
                    {
                        totalRawRunesForRarity += rawRunesItem.rawRunes.Count;
                    }

                    totalRarityCard++;
                    RuneItemCard newCard = CreateRawRuneCard(rarity, totalRawRunesForRarity);
                    newCard.RuneCardButton.onClick.RemoveAllListeners();
                    newCard.RuneCardButton.onClick.AddListener(() => { OnClickRawRuneCard(rarity, totalRawRunesForRarity, newCard); });
                    newCard.RuneCardButton.onClick.AddListener(() => { UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_RUNE_SELECT); });
                    tempCards.Push(newCard);
                }
            }

            // Cards were pushed in key order, so popping them parents them in reverse key order.
            while (tempCards.Count > 0)
            {
                RuneItemCard tempCard = tempCards.Pop();
                tempCard.transform.SetParent(UnidentifiedInventoryParent, false);
            }


            // Rarities present as keys but holding no raw runes get a filler card instead; 5 keys
            // with 3 non-empty rarities give 2 fillers.
            int extraCardNeeded = rawRunesDict.Keys.Count - totalRarityCard;
            float numOfCardToFill = extraCardNeeded;

            for (int i = 0; i < numOfCardToFill; i++)
            {
                GameObject newEmptyCard = Instantiate(EmptyInventoryRunePrefab);
                newEmptyCard.transform.SetParent(UnidentifiedInventoryParent, false);
            }

            List<RuneItem> _allUnequippedRunes = GarrisonSingleton<InventoryManager>.Instance.GetAllUnequippedRunes();

            foreach (RuneItem ri in _allUnequippedRunes)
            {
                RuneItemCard newCard = CreateRuneCard(ri);
                // Pooled cards still carry the listeners from their previous use, so those are
                // cleared before the select handler and the select sound are added.
                newCard.RuneCardButton.onClick.RemoveAllListeners();
                newCard.RuneCardButton.onClick.AddListener(() => OnClickRuneCard(newCard));
                newCard.RuneCardButton.onClick.AddListener(() => { UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_RUNE_SELECT); });
            }

            // Passing false keeps the current sort method instead of advancing it.
            SortRuneCard(false);

            // When the runes outnumber MAX_EMPTY_CARDS, this count is negative and the loop below
            // runs zero times.
            int extraEmptyCardNeeded = MAX_EMPTY_CARDS - _allUnequippedRunes.Count;
            float numOfCardToFillEmptyCard = extraEmptyCardNeeded;

            for (int i = 0; i < numOfCardToFillEmptyCard; i++)
            {
                GameObject newEmptyCard;
                if (emptyCardBuff.Count > 0)
                {
                    newEmptyCard = emptyCardBuff.Pop();
                    newEmptyCard.SetActive(true);
                }
                else
                {
                    newEmptyCard = Instantiate(EmptyInventoryRunePrefab);
                }
                emptyItemCards.Add(newEmptyCard);
                // Fillers are added after sorting, so they come after every rune card.
                newEmptyCard.transform.SetParent(IdentifiedInventoryParent, false);
            }

            // Restore Selected
            if (oldSelectedUniqueID > 0)
            {
                // Find returns null if that rune is no longer among the unequipped runes, which
                // clears the selection.
                _selectedItemCard = identifiedItemCards.Find(o => o.MyRuneItem.rune.UniqueID == oldSelectedUniqueID);
            }
            else if (oldSelectedRarity > 0)
            {
                // Raw-rune cards are new objects after the rebuild, so the selection is matched by
                // rarity rather than by reference.
                _selectedItemCard = unidentifiedItemCards.Find(o => o.MyRawRuneRarity == oldSelectedRarity);
            }
            else
            {
                _selectedItemCard = null;
            }
        }

        /// <summary>
        /// The card is left without a parent; LoadRunes parents it in the order it needs.
        /// </summary>
        public RuneItemCard CreateRawRuneCard(int rarity, int amount)
        {
            RuneItemCard newRuneCard = Instantiate(runeCardPrefab);
            newRuneCard.gameObject.SetActive(true);
            newRuneCard.InitCard(rarity, amount, RuneImageAssets);
            newRuneCard.ToggleHighlight(false);

            unidentifiedItemCards.Add(newRuneCard);

            return newRuneCard;
        }

        /// <summary>
        /// Reuses a pooled card when one is available and places the card at the end of the
        /// identified section.
        /// </summary>
        public RuneItemCard CreateRuneCard(RuneItem runeItem)
        {
            RuneItemCard newRuneCard = GetItemCardFromBuff();
            if (newRuneCard == null)
            {
                newRuneCard = Instantiate(runeCardPrefab);
            }
            newRuneCard.gameObject.SetActive(true);
            newRuneCard.InitCard(runeItem, RuneImageAssets, false);
            newRuneCard.ToggleHighlight(false);

            identifiedItemCards.Add(newRuneCard);

            newRuneCard.transform.SetParent(IdentifiedInventoryParent, false);

            return newRuneCard;
        }

        private RuneItemCard GetItemCardFromBuff()
        {
            if (itemCardBuff.Count > 0)
            {
                return itemCardBuff.Pop();
            }
            return null;
        }

        /// <summary>
        /// A card found in the live list is hidden and pooled. Removing it from the list also keeps
        /// filtering, sorting and highlighting away from it.
        /// </summary>
        public void RemoveCard(RuneItemCard card)
        {
            if (identifiedItemCards.Contains(card))
            {
                itemCardBuff.Push(card);
                card.gameObject.SetActive(false);
            }
            identifiedItemCards.Remove(card);
        }

        /// <summary>
        /// The amount is the total captured when this card was built during the last load.
        /// </summary>
        void OnClickRawRuneCard(int rarity, int amount, RuneItemCard clickedCard)
        {
            _selectedItemCard = clickedCard;

            RuneForgeController.InitRawRune(rarity, amount);

            HighlightSelectedRune();
        }

        /// <summary>
        /// Besides the forge, the parent view receives the rune and refreshes its compare stats.
        /// </summary>
        void OnClickRuneCard(RuneItemCard clickedCard)
        {
            _selectedItemCard = clickedCard;
            RuneItem rune = clickedCard.MyRuneItem;

            RuneForgeController.InitRune(rune);

            HighlightSelectedRune();
            ParentRuneView.SelectedRuneFromInventory = rune;
            ParentRuneView.UpdateRuneCompareStats();
        }

        /// <summary>
        /// With no selection, SelectCurrentRune does nothing and the next reload restores nothing.
        /// </summary>
        public void OnClickEquippedRune()
        {
            _selectedItemCard = null;
        }


        /// <summary>
        /// Also hides the card's new-rune text once the card has been selected.
        /// </summary>
        private void HighlightSelectedRune()
        {
            _selectedItemCard?.ToggleHighlight(true);

            _selectedItemCard?.NewRuneText.gameObject.SetActive(false);

            ClearAllOtherHighlights(_selectedItemCard);
        }

        /// <summary>
        /// An identified card is highlighted exactly when it is the selected one, and a raw-rune
        /// card when its MyRawRuneRarity matches the selected card's; highlights on equipped runes
        /// in the parent view are cleared.
        /// </summary>
        void ClearAllOtherHighlights(RuneItemCard selectedCard)
        {
            foreach (RuneItemCard card in identifiedItemCards)
            {
                card.ToggleHighlight(card.Equals(selectedCard));
            }

            foreach (RuneItemCard card in unidentifiedItemCards)
            {
                card.ToggleHighlight(card.MyRawRuneRarity == selectedCard.MyRawRuneRarity);
            }

            ParentRuneView.ClearAllEquippedRuneHighlights();
        }

        public void ClearAllInventoryHighlights()
        {
            foreach (RuneItemCard card in identifiedItemCards)
            {
                card.ToggleHighlight(false);
            }

            foreach (RuneItemCard card in unidentifiedItemCards)
            {
                card.ToggleHighlight(false);
            }
        }

        /// <summary>
        /// One-shot flag: PrepareRuneViewForReturnToTavern sets it and the next background press
        /// consumes it.
        /// </summary>
        bool returnToTavernFlag = false;
        public void PrepareRuneViewForReturnToTavern()
        {
            returnToTavernFlag = true;
        }

        /// <summary>
        /// With the flag set, the press closes this view and restores the tavern's rune view and
        /// banner; otherwise it returns to the main stage.
        /// </summary>
        public void OnBackgroundButtonPressed()
        {
            if (returnToTavernFlag)
            {
                returnToTavernFlag = false;
                // Close this
                gameObject.SetActive(false);

                // Update Rune View
                WorldManager.Instance._UI._TavernView.m_runesView.UpdateRunesView();

                // Update Banner UI
                WorldManager.Instance._UI._BannerView.SetBannerTextToStage(WorldStage.TAVERN);
                WorldManager.Instance._UI._BannerView.ResetBackButtonListeners();

            }
            else
            {
                StartCoroutine(ReturnToMainCoroutine());
            }
        }

        /// <summary>
        /// Switches stage only after the current frame has finished rendering.
        /// </summary>
        IEnumerator ReturnToMainCoroutine()
        {
            yield return new WaitForEndOfFrame();
            WorldManager.Instance.PushNext(WorldStage.MAIN, false);
        }

        /// <summary>
        /// Clicks the first identified card in list order that exists and is active in the
        /// hierarchy, so cards hidden by the current filter are skipped; with no such card, nothing
        /// happens.
        /// </summary>
        public void PickFirstAvailableRune()
        {
            foreach (RuneItemCard c in identifiedItemCards)
            {
                // Check for Null or Deactivated
                if (c == null)
                {
                    continue;
                }

                if (!c.gameObject.activeInHierarchy)
                {
                    continue;
                }

                // Is Active
                c.RuneCardButton.onClick.Invoke();
                return;
            }
        }

        /// <summary>
        /// Re-runs the selected card's click handlers, which refreshes the forge panel for that
        /// card.
        /// </summary>
        public void SelectCurrentRune()
        {
            _selectedItemCard?.RuneCardButton.onClick.Invoke();
        }

        // Forge Action Completed

        public void FinishIdentifyRune()
        {
            // Each forge completion plays its own sound, rebuilds the inventory (which re-clicks
            // the restored selection) and then shows hero stats in the forge.
            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_RUNE_IDENTIFY);

            ReloadRunes();
            RuneForgeController.ShowHeroStats();
        }

        public void FinishCombineRune()
        {
            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_RUNE_COMBINE);

            ReloadRunes();
            RuneForgeController.ShowHeroStats();
        }

        public void FinishSellRune()
        {
            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUY_SELL);

            ReloadRunes();
            RuneForgeController.ShowHeroStats();
        }

        public void FinishSellRawRune()
        {
            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUY_SELL);

            ReloadRunes();
            RuneForgeController.ShowHeroStats();
        }

        public void SelectUpgradedRune(long upgradedUniqueID)
        {
            ReloadRunes();

            // Calling OnClickRuneCard directly selects the upgraded rune without playing the
            // select sound.
            RuneItemCard upgradedRuneItemCard = identifiedItemCards.Find(o => o.MyRuneItem.rune.UniqueID == upgradedUniqueID);

            if (upgradedRuneItemCard != null)
            {
                OnClickRuneCard(upgradedRuneItemCard);
            }
            else
            {
                Debug.LogError("Cannot find upgraded rune in inventory!");
            }
        }

        #region Rune Filter Tabs

        /// <summary>
        /// tabIndex is used both as the RuneType value and as the index into RuneFilterTabs, so the
        /// tabs must be ordered like the enum.
        /// </summary>
        public void OnRuneFilterTabPressed(int tabIndex)
        {
            _currentFilterTabRuneType = (RuneType)tabIndex;

            for (int i = 0; i < RuneFilterTabs.Length; i++)
            {
                // The pressed tab's image is disabled and every other tab's image is enabled,
                // which marks the active tab.
                Button b = RuneFilterTabs[i];

                // set the tab color
                b.image.enabled = !(i == tabIndex);
            }

            FilterRuneTypesByCurrentTab();

            // Re-clicking the selection refreshes the forge even when the filter has just hidden
            // the selected card.
            SelectCurrentRune();
        }

        /// <summary>
        /// Activates every child of the parent, filler cards included.
        /// </summary>
        public void ShowAllRunes()
        {
            foreach (Transform rune in IdentifiedInventoryParent)
            {
                rune.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Takes a rune ID and returns whether that card should be shown.
        /// </summary>
        private delegate bool RuneFilterFunction(int runeId);

        public void FilterRuneTypesByCurrentTab()
        {
            FilterRuneTypesByTab(_currentFilterTabRuneType);
        }       

        /// <summary>
        /// All, RuneWord and any unlisted type show every card.
        /// </summary>
        public void FilterRuneTypesByTab(RuneType runeType)
        {
            switch (runeType)
            {
                case RuneType.Support:
                    ShowSupportRunes();
                    break;
                case RuneType.Defense:
                    ShowDefenseRunes();
                    break;
                case RuneType.Offense:
                    ShowOffenseRunes();
                    break;
                case RuneType.All:
                case RuneType.RuneWord:
                default:
                    ShowAllRunes();
                    break;
            }
        }

        public void ShowSupportRunes()
        {
            ShowRunesOfType(FensaRo.Garrison.Common.GarrisonSingleton<FensaRo.Garrison.Manager.RunesManager>.Instance.IsSupportRune);
        }

        public void ShowOffenseRunes()
        {
            ShowRunesOfType(FensaRo.Garrison.Common.GarrisonSingleton<FensaRo.Garrison.Manager.RunesManager>.Instance.IsOffenseRune);
        }

        public void ShowDefenseRunes()
        {
            ShowRunesOfType(FensaRo.Garrison.Common.GarrisonSingleton<FensaRo.Garrison.Manager.RunesManager>.Instance.IsDefenseRune);            
        }

        /// <summary>
        /// Only identified cards are toggled, so filler cards keep their state; a card without a
        /// rune item passes -1 to the filter.
        /// </summary>
        void ShowRunesOfType(RuneFilterFunction runeFilterFunction)
        {
            foreach (RuneItemCard runeCard in identifiedItemCards)
            {
                int runeId = -1;
                if (runeCard.MyRuneItem != null)
                {
                    runeId = runeCard.MyRuneItem.rune.RuneID;
                }

                bool isShown = runeFilterFunction(runeId);

                runeCard.gameObject.SetActive(isShown);
                
            }
        }

        #endregion Rune Filter Tabs

        /// <summary>
        /// Unlike the background press, this switches to the main stage immediately.
        /// </summary>
        public void OnExitButtonPressed()
        {
            WorldManager.Instance.PushNext(WorldStage.MAIN, false);
        }

        /// <summary>
        /// Detaches all identified cards, sorts the list, then reattaches them in list order, keeping
        /// the empty filler cards after them.
        /// </summary>
        public void SortRuneCard(bool manualSort = true)
        {
            foreach (RuneItemCard card in identifiedItemCards)
            {
                card.transform.SetParent(null, false);
            }

            if (manualSort)
            {
                // A manual press advances to the next method and wraps to the default after the
                // last one.
                _CurrentSortMethod = (_CurrentSortMethod >= SortMethod.LEVEL_LOWFIRST) ? default(SortMethod) : (SortMethod)((int)_CurrentSortMethod + 1);
            }

            // Level mode sorts by level, ascending for LEVEL_LOWFIRST and descending otherwise;
            // ties fall to RuneID and then to Rarity, both ascending whatever the direction.
            if (_CurrentSortMethod == SortMethod.LEVEL_HIGHFIRST || _CurrentSortMethod == SortMethod.LEVEL_LOWFIRST)
            {
                int factor = (_CurrentSortMethod == SortMethod.LEVEL_LOWFIRST) ? 1 : -1;
                identifiedItemCards.Sort(delegate (RuneItemCard x, RuneItemCard y)
                {
                    if (x.MyRuneItem.rune.Level.CompareTo(y.MyRuneItem.rune.Level) == 0)
                    {
                        if (x.MyRuneItem.rune.RuneID.CompareTo(y.MyRuneItem.rune.RuneID) == 0)
                        {
                            return x.MyRuneItem.rune.Rarity.CompareTo(y.MyRuneItem.rune.Rarity);
                        }
                        return x.MyRuneItem.rune.RuneID.CompareTo(y.MyRuneItem.rune.RuneID);
                    }
                    return factor * x.MyRuneItem.rune.Level.CompareTo(y.MyRuneItem.rune.Level);
                });
            }
            else if (_CurrentSortMethod == SortMethod.RARITY_HIGHFIRST || _CurrentSortMethod == SortMethod.RARITY_LOWFIRST)
            {
                // Rarity mode mirrors level mode: rarity goes in the chosen direction, and ties
                // fall to RuneID and then Level, both ascending.
                int factor = (_CurrentSortMethod == SortMethod.RARITY_LOWFIRST) ? 1 : -1;
                identifiedItemCards.Sort(delegate (RuneItemCard x, RuneItemCard y)
                {
                    if (x.MyRuneItem.rune.Rarity.CompareTo(y.MyRuneItem.rune.Rarity) == 0)
                    {
                        if (x.MyRuneItem.rune.RuneID.CompareTo(y.MyRuneItem.rune.RuneID) == 0)
                        {
                            return x.MyRuneItem.rune.Level.CompareTo(y.MyRuneItem.rune.Level);
                        }
                        return x.MyRuneItem.rune.RuneID.CompareTo(y.MyRuneItem.rune.RuneID);
                    }
                    return factor * x.MyRuneItem.rune.Rarity.CompareTo(y.MyRuneItem.rune.Rarity);
                });
            }
            else if (_CurrentSortMethod == SortMethod.RARITY_HIGH_THEN_LEVEL_HIGHFIRST)
            {
                // Every key is descending here: rarity, then level, then RuneID. A rarity 3, level
                // 7 rune comes before a rarity 3, level 5 one.
                int factor = -1;
                identifiedItemCards.Sort(delegate (RuneItemCard x, RuneItemCard y)
                {
                    if (x.MyRuneItem.rune.Rarity.CompareTo(y.MyRuneItem.rune.Rarity) == 0)
                    {
                        if (x.MyRuneItem.rune.Level.CompareTo(y.MyRuneItem.rune.Level) == 0)
                        {
                            return factor * x.MyRuneItem.rune.RuneID.CompareTo(y.MyRuneItem.rune.RuneID);
                        }
                        return factor * x.MyRuneItem.rune.Level.CompareTo(y.MyRuneItem.rune.Level);

                    }
                    return factor * x.MyRuneItem.rune.Rarity.CompareTo(y.MyRuneItem.rune.Rarity);
                });
            }

            // SetParent appends each card as the last child, so the sibling order follows the
            // sorted list; a method matched by no branch above keeps the previous order.
            foreach (RuneItemCard card in identifiedItemCards)
            {
                card.transform.SetParent(IdentifiedInventoryParent, false);
            }

            // Moves the fillers behind the reattached rune cards.
            foreach (GameObject emptyCard in emptyItemCards)
            {
                emptyCard.transform.SetAsLastSibling();
            }


        }

    }

}
