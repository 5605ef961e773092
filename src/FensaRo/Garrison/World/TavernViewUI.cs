/*
 * Builds and drives a screen that lists units as cards in one column, filtered by role tabs, with
 * a detail panel for the selected item. RefreshTroops reloads item lists from InventoryManager,
 * rebuilds the cards in a fixed order (castles, buildings, enabled troops, disabled troops) and
 * then applies the current tab filter. InitTavern and InitTavernFromPrecombat both select tab 0
 * before refreshing. The pre-combat path also remembers its starting troop, so OnBackPressed can
 * hand that troop back to the pre-combat view. PreviousTroop and NextTroop walk the card list
 * cyclically and skip cards that fail the current tab's role test. The selected item, the selected
 * role and the card list are the state these methods share.
 */
namespace FensaRo.Garrison.World
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FensaRo.Garrison.Common;
    using FensaRo.Garrison.Data.Runes;
    using FensaRo.Garrison.Manager;
    using static FensaRo.Garrison.Utils.MySqlSerialization;
    using UnityEngine;
    using UnityEngine.UI;

    public class TavernViewUI : ScreenElement
    {
        /// <summary>
        /// Records which layer of the tavern is in front. The panel and popup methods below set it
        /// to HeroSelection, HeroSummary, RuneCompare or RuneEquip.
        /// </summary>
        public TavernPanelLayer CurrentLayerIndex { get; private set; }

        [Header("Art Assets")]
        public TroopImageObject TroopImageAssets;

        [Header("Hero Selection Elements")]
        public UITabController[] HeroSelectionFilterTabs;

        [SerializeField]
        Transform m_ownedCardsParent_Column;

        [SerializeField]
        GameObject m_itemPrefab_Column;

        /// <summary>
        /// LoadTroops replaces this and the next two lists on every refresh, filling them with
        /// inventory items of type TROOP, Castle and Buildings, each cast to TroopItem.
        /// </summary>
        List<TroopItem> m_enabledTroops = new List<TroopItem>();
        List<TroopItem> m_enabledCastles = new List<TroopItem>();
        List<TroopItem> m_enabledBuildings = new List<TroopItem>();
        /// <summary>
        /// Locked troops from InventoryManager. Their cards are built with the enabled flag set to
        /// false.
        /// </summary>
        List<TroopItem> m_disabledTroops = new List<TroopItem>();
        /// <summary>
        /// Cleared and refilled on each rebuild with enabled castles, buildings and troops, in card
        /// order. Disabled troops are never added.
        /// </summary>
        List<TroopItem> m_enabledAllTroopItems = new List<TroopItem>();

        /// <summary>
        /// The tab index cast to TavernRoleType by SetFilterTabActive. It drives both which cards
        /// are visible and which cards Previous/NextTroop land on.
        /// </summary>
        TavernRoleType _CurrentTavernRoleType;

        [Header("Tavern Section Views")]
        public TavernHeroSelectViewUI m_heroSelectView;
        public TavernInfoViewUI m_infoView;
        public TavernStatsViewUI m_statsView;
        public TavernSkillsViewUI m_skillsView;
        public TavernBioViewUI m_bioView;
        public TavernRunesViewUI m_runesView;

        [Header("Rune Elements")]
        public RuneViewUI RuneViewController;
        public RuneActionUI RuneActionController;
        public RuneForgeUI RuneForgeController;

        public Text m_runeWordEquipped;

        [Header("Tutorial Mode Elements")]
        public GameObject[] ElementsToHideInTutorialMode;

        [Header("UI Elements")]
        public Text[] m_allLocalizationTextField;
        public GameObject ColumnViewGroup;
        public GameObject BlockView;

        /// <summary>
        /// Set by ShowTroopView. Navigation finds this item's card by reference in
        /// m_allCards_Column.
        /// </summary>
        TroopItem _CurrentTroopItem;
        bool _isCurrentTroopEnabled;
        /// <summary>
        /// Set only by InitTavernFromPrecombat and cleared in OnBackPressed. While set, going back
        /// returns to the pre-combat view instead of the main stage.
        /// </summary>
        private bool _accessedFromPrecombat;
        private TroopItem _initialPrecombatTroop;

        /// <summary>
        /// Cards in build order. This index order is the order that Previous/NextTroop cycle
        /// through.
        /// </summary>
        List<TavernItemCard> m_allCards_Column = new List<TavernItemCard>();

        /// <summary>
        /// While true, OnFilterTabClicked ignores clicks, so the tab stays fixed.
        /// </summary>
        bool _tutorialModeEnabled;

        /// <summary>
        /// Enabling hides the banner's currency buttons and every object in
        /// ElementsToHideInTutorialMode. Disabling shows them again.
        /// </summary>
        public void ToggleTutorialMode(bool enabled)
        {
            this._tutorialModeEnabled = enabled;

            var worldManager = WorldManager.Instance;
            worldManager._UI._BannerView.ToggleCurrencyButtons(!enabled);

            foreach (var item in this.ElementsToHideInTutorialMode)
            {
                item.SetActive(!enabled);
            }
        }

        /// <summary>
        /// Activates exactly the cards whose TroopType appears in the given IDs and deactivates all
        /// others, ignoring the role filter. A later ShowCurrentTavernCards, run by any refresh or
        /// tab click, overwrites this visibility.
        /// </summary>
        public void HideAllOtherTroopCards(ItemIDRef[] troopItemIDsToShow)
        {
            foreach (TavernItemCard troopCard in m_allCards_Column)
            {
                var isInArray = Array.Exists(troopItemIDsToShow, troopTypeToShow => troopTypeToShow == troopCard.TroopItem.TroopType);
                troopCard.gameObject.SetActive(isInArray);
            }
        }

        void Start()
        {
            LocalizeAllTexts();
        }

        /// <summary>
        /// The localization key is the Text object's name with "__" in front; for example, an
        /// object named TITLE gets LOC.TXT("__TITLE").
        /// </summary>
        void LocalizeAllTexts()
        {
            foreach (Text textFIeld in m_allLocalizationTextField)
            {
                textFIeld.text = LOC.TXT("__" + textFIeld.name);
            }
        }

        /// <summary>
        /// The layer and tab are set before RefreshTroops so the rebuilt cards are filtered by tab
        /// 0's role. The hero selection panel is shown last.
        /// </summary>
        public void InitTavern()
        {
            this.CurrentLayerIndex = TavernPanelLayer.HeroSelection;
            SetFilterTabActive(0);
            RefreshTroops();
            InitTavernView();
        }

        /// <summary>
        /// Opens straight onto the given troop's summary instead of the selection list. The troop
        /// is kept so OnBackPressed can return it to the pre-combat view.
        /// </summary>
        public void InitTavernFromPrecombat(TroopItem troopItemFromPrecombat, bool isEnabled)
        {
            this._accessedFromPrecombat = true;
            this._initialPrecombatTroop = troopItemFromPrecombat;
            WorldManager.Instance._UI._BannerView.SetBackButtonToStage(WorldStage.TAVERN, false);

            this.gameObject.SetActive(true);
            this.CurrentLayerIndex = TavernPanelLayer.HeroSelection;
            SetFilterTabActive(0);
            RefreshTroops();
            // ShowTroopView fills the info view and runes before ShowHeroSummaryPanel switches
            // panels and loads the 3D portrait.
            ShowTroopView(troopItemFromPrecombat, isEnabled);
            ShowHeroSummaryPanel(troopItemFromPrecombat);
        }

        void InitTavernView()
        {
            ShowHeroSelectionPanel();
            this.ColumnViewGroup.gameObject.SetActive(true);
        }

        /// <summary>
        /// The order is required: the lists must be reloaded before cards are built from them, and
        /// the filter must run after the cards exist. Any visibility set by HideAllOtherTroopCards
        /// is replaced here.
        /// </summary>
        public void RefreshTroops()
        {
            LoadTroops();
            PopulateTavernContent();
            ShowCurrentTavernCards();

            this.ColumnViewGroup.gameObject.SetActive(true);
        }

        /// <summary>
        /// HideAllPopups leaves the layer at HeroSummary, so the assignment after it is what puts
        /// the layer at HeroSelection.
        /// </summary>
        public void ShowHeroSelectionPanel()
        {
            this.m_heroSelectView.gameObject.SetActive(true);
            this.m_infoView.gameObject.SetActive(false);
            
            HideAllPopups();
            CurrentLayerIndex = TavernPanelLayer.HeroSelection;
        }

        /// <summary>
        /// Also turns on the shared 3D world view through ShowItemPortrait. The layer ends at
        /// HeroSummary.
        /// </summary>
        public void ShowHeroSummaryPanel(TroopItem troopItem)
        {
            this.m_heroSelectView.gameObject.SetActive(false);
            this.m_infoView.gameObject.SetActive(true);
            this.m_infoView.ShowFirstPanel();
            
            ShowItemPortrait(troopItem);
            HideAllPopups();
            CurrentLayerIndex = TavernPanelLayer.HeroSummary;
        }

        /// <summary>
        /// Outside the pre-combat flow this simply moves the world to the MAIN stage.
        /// </summary>
        public void OnBackPressed()
        {
            if (!this._accessedFromPrecombat)
            {
                WorldManager.Instance.PushNext(WorldStage.MAIN, false);
            }
            else
            {
                // Hides this screen and passes back the troop the tavern was opened with, not the
                // one currently shown. It then clears the pre-combat state so a later ordinary
                // visit returns to MAIN, hides the 3D view and points the back button at
                // PRECOMBAT.
                this.gameObject.SetActive(false);
                WorldManager.Instance._UI._PreCombatView.OnReturnFromTavern(this._initialPrecombatTroop);
                this._accessedFromPrecombat = false;
                this._initialPrecombatTroop = null;
                WorldManager.Instance.World3DView.gameObject.SetActive(false);
                WorldManager.Instance._UI._BannerView.SetBackButtonToStage(WorldStage.PRECOMBAT, true);
            }
        }

        /// <summary>
        /// Each item returned for these three types must be a TroopItem, since the direct cast
        /// throws InvalidCastException otherwise.
        /// </summary>
        void LoadTroops()
        {
            this.m_enabledTroops = InventoryManager.Instance.GetItemsByType(ItemType.TROOP).ConvertAll(
                                       (InventoryItem x) => { return (TroopItem)x; });
            this.m_enabledCastles = InventoryManager.Instance.GetItemsByType(ItemType.Castle).ConvertAll(
                                        (InventoryItem x) => { return (TroopItem)x; });
            this.m_enabledBuildings = InventoryManager.Instance.GetItemsByType(ItemType.Buildings).ConvertAll(
                                          (InventoryItem x) => { return (TroopItem)x; });

            this.m_disabledTroops = new List<TroopItem>(InventoryManager.Instance.GetDisabledTroopItems());
        }

        /// <summary>
        /// Clears the old cards and both lists, sorts, then builds one card per item: castles,
        /// buildings, enabled troops, then disabled troops. SetParent with worldPositionStays false
        /// keeps the prefab's local layout under the column parent.
        /// </summary>
        void PopulateTavernContent()
        {
            DestroyChildren(m_ownedCardsParent_Column);
            this.m_allCards_Column.Clear();
            this.m_enabledAllTroopItems.Clear();

            SortTroopsByLevel();
            
            foreach (TroopItem castleItem in this.m_enabledCastles)
            {
                GameObject itemGo = Instantiate(this.m_itemPrefab_Column);
                TavernItemCard itemCard = itemGo.GetComponent<TavernItemCard>();
                itemCard.SetTroopItem(castleItem, true, this);
                itemGo.transform.SetParent(m_ownedCardsParent_Column, false);

                m_allCards_Column.Add(itemCard);
                this.m_enabledAllTroopItems.Add(castleItem);
            }

            foreach (TroopItem buildingItem in this.m_enabledBuildings)
            {
                GameObject itemGo = Instantiate(this.m_itemPrefab_Column);
                TavernItemCard itemCard = itemGo.GetComponent<TavernItemCard>();
                itemCard.SetTroopItem(buildingItem, true, this);
                itemGo.transform.SetParent(m_ownedCardsParent_Column, false);

                m_allCards_Column.Add(itemCard);
                this.m_enabledAllTroopItems.Add(buildingItem);
            }

            foreach (TroopItem troopItem in this.m_enabledTroops)
            {
                GameObject itemGo = Instantiate(this.m_itemPrefab_Column);
                TavernItemCard itemCard = itemGo.GetComponent<TavernItemCard>();
                itemCard.SetTroopItem(troopItem, true, this);
                itemGo.transform.SetParent(m_ownedCardsParent_Column, false);

                m_allCards_Column.Add(itemCard);
                this.m_enabledAllTroopItems.Add(troopItem);
            }

            // Disabled troops get cards marked not enabled, and are left out of
            // m_enabledAllTroopItems.
            foreach (TroopItem troopItem in this.m_disabledTroops)
            {
                GameObject itemGo = Instantiate(this.m_itemPrefab_Column);
                TavernItemCard itemCard = itemGo.GetComponent<TavernItemCard>();
                itemCard.SetTroopItem(troopItem, false, this);
                itemGo.transform.SetParent(m_ownedCardsParent_Column, false);
                m_allCards_Column.Add(itemCard);
            }
        }

        /// <summary>
        /// Troops are sorted by level, highest first; for example, levels 3, 7, 5 become 7, 5, 3.
        /// Buildings are sorted by ItemId, highest first. OrderByDescending is stable, so ties keep
        /// inventory order. Castles and disabled troops keep inventory order.
        /// </summary>
        void SortTroopsByLevel()
        {
            this.m_enabledTroops = this.m_enabledTroops.OrderByDescending(troop => troop.level).ToList();
            this.m_enabledBuildings = this.m_enabledBuildings.OrderByDescending(building => building.ItemId).ToList();
        }

        /// <summary>
        /// A null item logs an error and leaves the current selection unchanged. Any other item
        /// becomes the current one before its type is checked, even an unknown type, which only
        /// logs an error.
        /// </summary>
        public void ShowTroopView(TroopItem troopItem, bool isEnabled)
        {
            // Main card click or action click callback

            if (troopItem == null)
            {
                Debug.LogError("Troop item is not specified!");
                return;
            }

            this._CurrentTroopItem = troopItem;
            this._isCurrentTroopEnabled = isEnabled;

            if (troopItem.ItemType == ItemType.TROOP)
            {
                this.m_infoView.UpdateTroopInfo(troopItem, isEnabled);
                // Rune view, rune bonuses and the rune word label are only set up for unlocked
                // troops. Castles and buildings get the info view alone.
                if (isEnabled)
                {
                    RuneViewController.InitRuneView();
                    UpdateTroopRuneBonuses(troopItem);
                    UpdateTroopRuneSetEquipped(troopItem);
                }
            }
            else if ((troopItem.ItemType == ItemType.Buildings) || (troopItem.ItemType == ItemType.Castle))
            {
                this.m_infoView.UpdateTroopInfo(troopItem, isEnabled);
            }
            else
            {
                Debug.LogError("Unknown Tavern Item Type!");
            }
        }

        public void OnFilterTabClicked(int tabIndex)
        {
            // Filter buttons callback

            if(this._tutorialModeEnabled)
            {
                // Early exit (don't change tab) if playing tutorial
                return;
            }

            SetFilterTabActive(tabIndex);
            ShowCurrentTavernCards();
        }

        /// <summary>
        /// Marks only the tab at tabIndex as selected. The index is cast straight to
        /// TavernRoleType, so the tab array must follow the enum's order. An index past the array
        /// selects no tab but still sets the role.
        /// </summary>
        void SetFilterTabActive(int tabIndex)
        {
            for (int i = 0; i < this.HeroSelectionFilterTabs.Length; i++)
            {
                this.HeroSelectionFilterTabs[i].ToggleTabSelected(i == tabIndex);
            }

            TavernRoleType roleType = (TavernRoleType)tabIndex;
            this._CurrentTavernRoleType = roleType;
        }

        /// <summary>
        /// Sets each card active according to the current role's test in TroopsManager. Any role
        /// not listed, including All, falls to the default, which shows only TROOP cards and hides
        /// castles and buildings.
        /// </summary>
        void ShowCurrentTavernCards()
        {
            switch (_CurrentTavernRoleType)
            {
                case TavernRoleType.Support:
                    {
                        foreach (TavernItemCard item in m_allCards_Column)
                        {
                            item.gameObject.SetActive(TroopsManager.isTroopRoleSupport(item.TroopItem));
                        }
                        break;
                    }

                case TavernRoleType.Tank:
                    {
                        foreach (TavernItemCard item in m_allCards_Column)
                        {
                            item.gameObject.SetActive(TroopsManager.isTroopRoleTank(item.TroopItem));
                        }
                        break;
                    }

                case TavernRoleType.DPS:
                    {
                        foreach (TavernItemCard item in m_allCards_Column)
                        {
                            item.gameObject.SetActive(TroopsManager.isTroopRoleDPS(item.TroopItem));
                        }
                        break;
                    }

                case TavernRoleType.Building:
                    {
                        foreach (TavernItemCard item in m_allCards_Column)
                        {
                            item.gameObject.SetActive(TroopsManager.isTroopRoleBuilding(item.TroopItem));
                        }
                        break;
                    }

                default:
                    {
                        foreach (TavernItemCard item in m_allCards_Column)
                        {
                            item.gameObject.SetActive(item.TroopItem.ItemType == ItemType.TROOP);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Finds the current card's index by reference and steps back to the nearest card matching
        /// the role, wrapping around the list. It then shows that card's item with the card's own
        /// enabled flag and loads its 3D portrait.
        /// </summary>
        public void PreviousTroop()
        {
            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_HERO_PORTRAIT);

            int currentItemIndex = m_allCards_Column.FindIndex(o => o.TroopItem == this._CurrentTroopItem);
            int prevIndex = FindPreviousTroopIndexWithMatchingRole(currentItemIndex);

            TroopItem nextTroopItem = m_allCards_Column[prevIndex].TroopItem;
            bool isEnabled = m_allCards_Column[prevIndex].m_enabled;
            ShowTroopView(nextTroopItem, isEnabled);

            ShowItemPortrait(nextTroopItem);
        }

        /// <summary>
        /// Mirror of PreviousTroop, stepping forward instead of back.
        /// </summary>
        public void NextTroop()
        {
            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_HERO_PORTRAIT);

            int currentItemIndex = m_allCards_Column.FindIndex(o => o.TroopItem == this._CurrentTroopItem);
            int nextIndex = FindNextTroopIndexWithMatchingRole(currentItemIndex);

            TroopItem nextTroopItem = m_allCards_Column[nextIndex].TroopItem;
            bool isEnabled = m_allCards_Column[nextIndex].m_enabled;
            ShowTroopView(nextTroopItem, isEnabled);

            ShowItemPortrait(nextTroopItem);
        }

        /// <summary>
        /// Starts one card before startIndex and wraps from 0 to the last card. For example, with 5
        /// cards and startIndex 0, card 4 is checked first. The loop stops only on a card passing
        /// the role test, so at least one card must pass; the starting card itself is reached after
        /// a full lap.
        /// </summary>
        int FindPreviousTroopIndexWithMatchingRole(int startIndex)
        {
            int currentIndex = startIndex == 0 ? m_allCards_Column.Count - 1 : startIndex - 1;

            switch (_CurrentTavernRoleType)
            {
                case TavernRoleType.Tank:
                {
                    while (!TroopsManager.isTroopRoleTank(m_allCards_Column[currentIndex].TroopItem))
                    {
                        currentIndex = currentIndex == 0 ? m_allCards_Column.Count - 1 : currentIndex - 1;
                    }
                    return currentIndex;
                }

                case TavernRoleType.DPS:
                {
                    while (!TroopsManager.isTroopRoleDPS(m_allCards_Column[currentIndex].TroopItem))
                    {
                        currentIndex = currentIndex == 0 ? m_allCards_Column.Count - 1 : currentIndex - 1;
                    }
                    return currentIndex;
                }

                case TavernRoleType.Support:
                {
                    while (!TroopsManager.isTroopRoleSupport(m_allCards_Column[currentIndex].TroopItem))
                    {
                        currentIndex = currentIndex == 0 ? m_allCards_Column.Count - 1 : currentIndex - 1;
                    }
                    return currentIndex;
                }

                case TavernRoleType.Building:
                {
                    while (!TroopsManager.isTroopRoleBuilding(m_allCards_Column[currentIndex].TroopItem))
                    {
                        currentIndex = currentIndex == 0 ? m_allCards_Column.Count - 1 : currentIndex - 1;
                    }
                    return currentIndex;
                }

                // In the All role, cards for which isTroopRoleBuilding is true are stepped over.
                // Any other role returns the adjacent card without testing it.
                case TavernRoleType.All:
                {
                    while (TroopsManager.isTroopRoleBuilding(m_allCards_Column[currentIndex].TroopItem))
                    {
                        currentIndex = currentIndex == 0 ? m_allCards_Column.Count - 1 : currentIndex - 1;
                    }
                    return currentIndex;
                }

                default:
                {
                    return currentIndex;
                }
            }
        }

        /// <summary>
        /// Starts one card after startIndex and wraps from the last card to 0. For example, with 5
        /// cards and startIndex 4, card 0 is checked first. The same rule holds: a card must pass
        /// the role test for the search to stop.
        /// </summary>
        int FindNextTroopIndexWithMatchingRole(int startIndex)
        {
            int currentIndex = startIndex == m_allCards_Column.Count - 1 ? 0 : startIndex + 1;

            switch (_CurrentTavernRoleType)
            {
                case TavernRoleType.Tank:
                {
                    while (!TroopsManager.isTroopRoleTank(m_allCards_Column[currentIndex].TroopItem))
                    {
                        currentIndex = currentIndex == m_allCards_Column.Count - 1 ? 0 : currentIndex + 1;
                    }
                    return currentIndex;
                }

                case TavernRoleType.DPS:
                {
                    while (!TroopsManager.isTroopRoleDPS(m_allCards_Column[currentIndex].TroopItem))
                    {
                        currentIndex = currentIndex == m_allCards_Column.Count - 1 ? 0 : currentIndex + 1;
                    }
                    return currentIndex;
                }

                case TavernRoleType.Support:
                {
                    while (!TroopsManager.isTroopRoleSupport(m_allCards_Column[currentIndex].TroopItem))
                    {
                        currentIndex = currentIndex == m_allCards_Column.Count - 1 ? 0 : currentIndex + 1;
                    }
                    return currentIndex;
                }

                case TavernRoleType.Building:
                {
                    while (!TroopsManager.isTroopRoleBuilding(m_allCards_Column[currentIndex].TroopItem))
                    {
                        currentIndex = currentIndex == m_allCards_Column.Count - 1 ? 0 : currentIndex + 1;
                    }
                    return currentIndex;
                }

                case TavernRoleType.All:
                {
                    while(TroopsManager.isTroopRoleBuilding(m_allCards_Column[currentIndex].TroopItem))
                    {
                        currentIndex = currentIndex == m_allCards_Column.Count - 1 ? 0 : currentIndex + 1;
                    }
                    return currentIndex;
                }

                default:
                {
                    return currentIndex;
                }
            }
        }

        /// <summary>
        /// Only resets the banner's back button listeners; no panels are changed here.
        /// </summary>
        public void FinishTavernView()
        {
            WorldManager.Instance._UI._BannerView.ResetBackButtonListeners();
        }

        /// <summary>
        /// This method and the next two only set the layer to RuneCompare; none of them opens
        /// anything here.
        /// </summary>
        public void ShowRuneComparePopup()
        {
            this.CurrentLayerIndex = TavernPanelLayer.RuneCompare;
        }

        public void ShowRuneWordComparePopup()
        {
            this.CurrentLayerIndex = TavernPanelLayer.RuneCompare;
        }

        public void ShowRuneUpgradePopup()
        {
            this.CurrentLayerIndex = TavernPanelLayer.RuneCompare;
        }

        /// <summary>
        /// Closes the rune action pages and drops the layer back to RuneEquip.
        /// </summary>
        public void CloseRuneComparePopup()
        {
            this.RuneActionController.ClosePages();
            this.CurrentLayerIndex = TavernPanelLayer.RuneEquip;
        }

        /// <summary>
        /// Ends at HeroSummary, overwriting the RuneEquip layer that CloseRuneComparePopup sets.
        /// ClosePages therefore runs twice.
        /// </summary>
        public void HideAllPopups()
        {
            CloseRuneComparePopup();
            this.RuneActionController.ClosePages();
            
            this.CurrentLayerIndex = TavernPanelLayer.HeroSummary;
        }
        
        /// <summary>
        /// Turns on the shared 3D view and loads the model for the troop's type and faction.
        /// troopInfo.element must be set on the item.
        /// </summary>
        public void ShowItemPortrait(TroopItem troopItem)
        {
            WorldManager.Instance.World3DView.gameObject.SetActive(true);
            WorldManager.Instance.World3DView.UpdateTroop3DView(troopItem.TroopType, troopItem.troopInfo.element.faction);
        }

        /// <summary>
        /// Collects the attributes of every non-null rune, then every non-null rune word, into one
        /// list. It then keys each attribute by the type that RunesManager gives for its ID.
        /// </summary>
        public void UpdateTroopRuneBonuses(TroopItem troopItem)
        {
            Dictionary<int, float> attrTypes = new Dictionary<int, float>();
            List<RuneAttribute> attributes = new List<RuneAttribute>();

            foreach (RuneItem rune in troopItem.runes)
            {
                if (rune == null)
                {
                    continue;
                }

                attributes.AddRange(rune.rune.GetAttributes());
            }

            foreach (RuneWord runeWord in troopItem.runeWords)
            {
                if (runeWord == null)
                {
                    continue;
                }

                attributes.AddRange(runeWord.GetAttributes());
            }

            Dictionary<int, float> runeMap = new Dictionary<int, float>();
            Dictionary<int, RuneBonus> runeBonuses = new Dictionary<int, RuneBonus>();

            foreach (RuneAttribute attr in attributes)
            {
                var type = (int)RunesManager.Instance.GetAttrTypeByID(attr.AttrID);
                if (runeMap.ContainsKey(type))
                {
                    runeMap[type] = runeMap[type] + attr.Value;
                    runeBonuses[type].InitRuneBonus(attr.AttrID, runeMap[type]);
                }
            }
        }

        /// <summary>
        /// Joins the localized names of the troop's rune words with commas and no spaces; for
        /// example, words A and B give "A,B". Null words and IDs with no info are skipped. With
        /// none left, the label is cleared to an empty string.
        /// </summary>
        public void UpdateTroopRuneSetEquipped(TroopItem troopItem)
        {
            string equippedRuneSet = string.Empty;

            foreach (RuneWord runeWord in troopItem.runeWords)
            {
                if (runeWord == null)
                {
                    continue;
                }

                RuneWordInfo info = RunesManager.Instance.GetRuneWordInfoByID(runeWord.RuneWordID);
                if (info != null)
                {
                    equippedRuneSet = string.IsNullOrEmpty(equippedRuneSet)
                        ? equippedRuneSet + LOC.TXT(info.runeWord.wordname)
                        : equippedRuneSet + "," + LOC.TXT(info.runeWord.wordname);
                }
            }

            this.m_runeWordEquipped.text = equippedRuneSet;
        }

        /// <summary>
        /// Rebuilds the cards so the unlocked item is listed as enabled, then marks the current
        /// item enabled and refreshes its info and rune view. The message is the localized
        /// "__BUYSUCCEED" text followed directly by the localized hero name. Its single button
        /// callback does nothing.
        /// </summary>
        public void UnlockTroopResponse(string heroName)
        {
            RefreshTroops();
            this._isCurrentTroopEnabled = true;
            this.m_infoView.UpdateTroopInfo(this._CurrentTroopItem, true);
            this.RuneViewController.InitRuneView();

            string message = string.Format(LOC.TXT("__BUYSUCCEED") + "{0}", LOC.TXT(heroName));
            
            UIMessageView.Show(LOC.TXT("__INFO"), message, UIMessageView.IconType.Info, false, new List<UnityEngine.Events.UnityAction>()
            {
                () =>
                {
                },
            });
        }

        /// <summary>
        /// Refreshes the skills view and reloads the runes.
        /// </summary>
        public void RefreshPurchasableUI()
        {
            this.m_skillsView.RefreshAllSkillUI();
            this.RuneViewController.ReloadRunes();
        }

        /// <summary>
        /// Only rebuilds the cards. The info panel for the current item is not updated here.
        /// </summary>
        public void UpgradeTroopResponse()
        {
            RefreshTroops();
        }

        /// <summary>
        /// Shows or hides the BlockView object.
        /// </summary>
        public void ToggleBlockView(bool IsEnabled)
        {
            BlockView.SetActive(IsEnabled);
        }
    }
}
