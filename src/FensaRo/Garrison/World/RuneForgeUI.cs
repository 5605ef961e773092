/*
 * Drives the rune forge detail panel. InitForge caches the rune view, action and equip controllers
 * from the given RuneViewUI and shows the hero stat panel. Clicking a raw rune or an identified
 * rune swaps in the rune panel, records the selection and recomputes the gold costs read by the
 * action controller and RuneCombineUI. The button handlers then pass the current selection to
 * RuneActionUI pages for identifying, combining, upgrading or selling. A non-null _currentRune
 * marks an identified rune; otherwise the raw rarity and amount fields describe the selection.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data.Runes;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static FensaRo.Garrison.Common.UIMessageView;

namespace FensaRo.Garrison.World
{
	public class RuneForgeUI : MonoBehaviour
    {
        #region UI Assets
        [Header("UI Assets")]
        public AttrImageObject AttrImageAssets;
        public RuneImageObject RuneImageAssets;
        public MenuImageObject MenuImageAssets;
        #endregion

        #region Prefabs
        [Header("Prefabs")]
        public SingleRuneStat RuneStatPrefab;
        public TavernHeroStat HeroRuneStatPrefab;
        #endregion

        #region Panel Elements
        [Header("Panel Elements")]
        public GameObject HeroInfoPanel;
        public GameObject RuneInfoPanel;
        public Text RuneName;
        public Text RuneRarity;

        [Header("Hero Info Panel")]
        public Transform HeroRuneStatsParent;

        [Header("Rune Info Panel")]
        public RuneItemCard DetailsRuneItem;
        public Transform RuneStatsParent;
        public GameObject UnknownStatsParent;

        [Header("Rune Action Button Groups")]
        public GameObject UnidentifiedActionButtons;
        public GameObject IdentifiedActionButtons;

        [Header("Raw Rune Action Buttons")]
        public GameObject CombineButton;
        public GameObject MaxRarityButton;

        [Header("Rune Action Buttons")]
        public GameObject CompareRuneButton;
        public GameObject LockedCompareRuneButton;
        public GameObject UpgradeRuneButton;
        public GameObject MaxLevelRuneButton;
        public GameObject EquipRuneButton;
        public GameObject LockedEquipRunesButton;
        public GameObject SellRuneButton;
        public GameObject LockedSellRuneButton;
        #endregion

        #region References
        [Header("References")]
        private int _identifyRuneGoldCost = 0;
        private int _upgradeRuneGoldCost = 0;
        public RuneForgeActionType currentActiveTabIndex { get; private set; }

        /// <summary>
        /// Raw rune selection; both are reset to 0 when an identified rune is clicked, so identify
        /// and combine then receive 0 and 0.
        /// </summary>
        private int _currentRawRuneRarity = 0;
        private int _currentRawRuneAmount = 0;
        /// <summary>
        /// Non-null only while an identified rune is selected; the sell and upgrade handlers branch
        /// on it.
        /// </summary>
        private RuneItem _currentRune = null;
        [HideInInspector] public RuneViewUI _RuneViewController;
        private RuneActionUI _RuneActionController;
        private TavernRunesViewUI _EquipRunesController;


        private List<SingleRuneCombination> _AllRuneCombinations = new List<SingleRuneCombination>();

        /// <summary>
        /// Written by SetCombineCost and read by RuneCombineUI.CombineRunes for its gold check.
        /// </summary>
        [field: HideInInspector] public int _combineRunesGoldCost { get; private set; }

        /// <summary>
        /// OnCompareButtonPressed toggles this and HideCompare clears it, and each one forwards the
        /// new state to the parent rune view.
        /// </summary>
        public bool IsComparePressed = false;
        #endregion

        #region public methods
        public void InitForge(RuneViewUI runeViewUI)
        {
            // Controllers are taken from the given view only while one of them is unset, so later
            // calls keep the cached ones even if a different RuneViewUI is passed.
            if(_RuneViewController == null || _RuneActionController == null || _EquipRunesController == null)
            {
                _RuneViewController = runeViewUI;
                _RuneActionController = runeViewUI.RuneActionController;
                _EquipRunesController = runeViewUI.ParentRuneView;
            }

            // Hero stats are rebuilt on every call, so they show the troop's values at that
            // moment.
            InitHeroStats();
            ShowHeroStats();
            HideCompare();
            IsComparePressed = false;
        }

        public void ShowHeroStats()
        {
            HeroInfoPanel.SetActive(true);
            RuneInfoPanel.SetActive(false);
            // The null-conditional lets the hero panel be shown before a rune view has been
            // cached.
            _RuneViewController?.ClearAllInventoryHighlights();
        }

        public void InitRawRune(int rarity, int amount)
        {
            OnClickRawRune(rarity, amount);
        }

        public void InitRune(RuneItem rune)
        {
            OnClickRune(rune);
        }

        /// <summary>
        /// The rune view is notified first, and then the card's rune is shown like any other
        /// identified rune.
        /// </summary>
        public void InitEquippedRune(SingleTavernRune equippedCard)
        {
            _RuneViewController.OnClickEquippedRune();
            OnClickRune(equippedCard.MyRuneItem);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Rebuilds one row per hero stat type except range and attack speed. Each row shows the
        /// troop's base value, plus an arrow and the difference between the current and base
        /// values. Example: base HP 1000 and current HP 1150 give 1000 and ▲ 150, while equal
        /// values hide the upgrade part.
        /// </summary>
        private void InitHeroStats()
        {
            var myTroop = _EquipRunesController.GetTroopItem();
            var myTroopInfo = myTroop.troopInfo.element;
            var myTroopInfoBase = myTroop.troopInfoBase.element;

            // Destroy takes effect at the end of the frame, so the old rows still exist while the
            // new ones are added.
            foreach(Transform child in HeroRuneStatsParent)
            {
                Destroy(child.gameObject);
            }

            foreach(TavernHeroStatType stat in System.Enum.GetValues(typeof(TavernHeroStatType)))
            {
                if(stat == TavernHeroStatType.RANGE || stat == TavernHeroStatType.ATTACKSPEED)
                {
                    continue;
                }
                var runeStat = Instantiate(HeroRuneStatPrefab);
                var sprite = AttrImageAssets.GetHeroStatIconFromStatType(stat);
                var upgradeAmount = string.Empty;
                var valueDiff = 0f;
                var statAmount = string.Empty;
                // HP, attack, defense and healing use whole numbers, while crit damage, crit
                // chance and move speed use one decimal, and both crit differences get a percent
                // sign. A stat type with no case keeps a zero difference and an empty amount.
                switch(stat)
                {
                    case TavernHeroStatType.HP:
                        statAmount = myTroopInfoBase.hp.ToString("F0");
                        valueDiff = myTroopInfo.hp - myTroopInfoBase.hp;
                        upgradeAmount = valueDiff == 0 ? string.Empty : valueDiff.ToString("F0");
                        break;
                    case TavernHeroStatType.ATTACK:
                        statAmount = myTroopInfoBase.atk.ToString("F0");
                        valueDiff = myTroopInfo.atk - myTroopInfoBase.atk;
                        upgradeAmount = valueDiff == 0 ? string.Empty : valueDiff.ToString("F0");
                        break;
                    case TavernHeroStatType.DEFENSE:
                        statAmount = myTroopInfoBase.def.ToString("F0");
                        valueDiff = myTroopInfo.def - myTroopInfoBase.def;
                        upgradeAmount = valueDiff == 0 ? string.Empty : valueDiff.ToString("F0");
                        break;
                    case TavernHeroStatType.HEALING:
                        statAmount = myTroopInfoBase.healing.ToString("F0");
                        valueDiff = myTroopInfo.healing - myTroopInfoBase.healing;
                        upgradeAmount = valueDiff == 0 ? string.Empty : valueDiff.ToString("F0");
                        break;
                    case TavernHeroStatType.CRITICALDAMAGE:
                        statAmount = myTroopInfoBase.critdmgpct.ToString("F1");
                        valueDiff = myTroopInfo.critdmgpct - myTroopInfoBase.critdmgpct;
                        upgradeAmount = valueDiff == 0 ? string.Empty : valueDiff.ToString("F1") + "%";
                        break;
                    case TavernHeroStatType.CRITICALDAMAGECHANCE:
                        statAmount = myTroopInfoBase.critchance.ToString("F1");
                        valueDiff = myTroopInfo.critchance - myTroopInfoBase.critchance;
                        upgradeAmount = valueDiff == 0 ? string.Empty : valueDiff.ToString("F1") + "%";
                        break;
                    case TavernHeroStatType.MOVESPEED:
                        statAmount = myTroopInfoBase.speed.ToString("F1");
                        valueDiff = myTroopInfo.speed - myTroopInfoBase.speed;
                        upgradeAmount = valueDiff == 0 ? string.Empty : valueDiff.ToString("F1");
                        break;
                }

                // The localization key is built from the enum name, for example __HP_SHORT for HP.
                var statName = LOC.TXT("__" + stat + "_SHORT");
                runeStat.InitStat(statName, sprite);
                runeStat.SetStatAmount(statAmount);

                var upgradeText = string.Empty;
                // The sign of the difference chooses the arrow and whether the upgrade or
                // downgrade setter is called; zero leaves the text empty and the upgrade part
                // hidden.
                if(valueDiff > 0)
                {
                    upgradeText = "▲ " + upgradeAmount;
                    runeStat.SetUpgradeAmount(upgradeText);
                }
                else if(valueDiff < 0)
                {
                    upgradeText = "▼ " + upgradeAmount;
                    runeStat.SetDowngradeAmount(upgradeText);
                }
                runeStat.ToggleUpgrade(valueDiff != 0);

                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position under the new parent.
                runeStat.transform.SetParent(HeroRuneStatsParent, false);
            }
        }

        /// <summary>
        /// Shows a raw rune stack with no name and hidden stats, along with the unidentified action
        /// group and fresh identify and combine costs for this rarity.
        /// </summary>
        private void OnClickRawRune(int rarity, int amount)
        {
            _currentRawRuneRarity = rarity;
            _currentRawRuneAmount = amount;
            // Clearing the rune makes the sell and upgrade handlers treat the selection as raw.
            _currentRune = null;
            HeroInfoPanel.SetActive(false);
            RuneInfoPanel.SetActive(true);

            DetailsRuneItem.gameObject.SetActive(true);
            DetailsRuneItem.InitCard(rarity, amount, RuneImageAssets);

            RuneName.gameObject.SetActive(false);
            RuneRarity.text = LOC.TXT("__RARITY_" + rarity);

            UnknownStatsParent.SetActive(true);
            RuneStatsParent.gameObject.SetActive(false);

            // Each cost setter publishes its result to the action controller, so both must run
            // before any identify or combine page opens.
            SetIdentifyCost(rarity);
            SetCombineCost(rarity);

            UnidentifiedActionButtons.SetActive(true);
            IdentifiedActionButtons.SetActive(false);

            // Rarity 5 shows MaxRarityButton in place of the combine button.
            MaxRarityButton.SetActive(rarity == 5);
            CombineButton.SetActive(rarity != 5);

            HideCompare();
        }

        /// <summary>
        /// Shows an identified rune: its name, rarity, card, attribute rows and upgrade cost, plus
        /// the action buttons allowed for its equipped state.
        /// </summary>
        private void OnClickRune(RuneItem runeItem)
        {
            _currentRune = runeItem;
            _currentRawRuneRarity = 0;
            _currentRawRuneAmount = 0;
            // Viewing the rune clears its new flag, so cards built from it afterwards hide the new
            // label.
            _currentRune.isNew = false;
            HeroInfoPanel.SetActive(false);
            RuneInfoPanel.SetActive(true);

            // Init styles
            RuneName.gameObject.SetActive(true);
            RuneName.text = LOC.TXT(runeItem.itemInfo.element.name);
            RuneRarity.text = LOC.TXT("__RARITY_" + runeItem.rune.Rarity);

            DetailsRuneItem.gameObject.SetActive(true);
            DetailsRuneItem.InitCard(runeItem, RuneImageAssets);

            UnknownStatsParent.SetActive(false);
            RuneStatsParent.gameObject.SetActive(true);

            // Init stats
            SetRuneAttrs(runeItem);

            SetUpgradeCost(runeItem);

            // Init action buttons
            UnidentifiedActionButtons.SetActive(false);
            IdentifiedActionButtons.SetActive(true);

            // Equipped runes get the locked variants of the equip and sell buttons.
            EquipRuneButton.SetActive(!runeItem.isEquipped);
            SellRuneButton.SetActive(!runeItem.isEquipped);
            LockedEquipRunesButton.SetActive(runeItem.isEquipped);
            LockedSellRuneButton.SetActive(runeItem.isEquipped);

            _EquipRunesController.CurrentHighlightingRune = runeItem;
            // Comparing is switched off when an equipped rune is shown.
            if(runeItem.isEquipped)
            {
                HideCompare();
            }

            // Compare is offered only for an unequipped rune while the troop has at least one rune
            // equipped; in every other case the locked button shows.
            var compareActive = !runeItem.isEquipped && _EquipRunesController.GetEquippedRuneCount() > 0;
            CompareRuneButton.SetActive(compareActive);
            LockedCompareRuneButton.SetActive(!compareActive);
        }

        /// <summary>
        /// Looks up the combine recipe for this source rarity and writes its gold cost to
        /// _combineRunesGoldCost and the action controller. If no recipe is found, both keep their
        /// previous values.
        /// </summary>
        private void SetCombineCost(int rarity)
        {
            _AllRuneCombinations.Clear();
            var combines = new List<CombineInfo>();
            var combineInfo = GarrisonSingleton<CombineManager>.Instance.GetCombineForSourceRuneRarity(3000, rarity);

            if(combineInfo != null)
            {
                combines.Add(combineInfo);
            }
            else
            {
                return;
            }

            if(combines.Count == 0)
            {
                Debug.Log("Rune with runeID " + 3000 + " has no available combinations!");
                return;
            }

            for(var i = 0; i < _AllRuneCombinations.Count; i++)
            {
                _AllRuneCombinations[i].gameObject.SetActive(i == 0);
            }

            // The first source item's quantity is used as the gold cost.
            var combineRuneCost = combineInfo.sourceItems[0].quantity;
            _combineRunesGoldCost = combineRuneCost;
            // When the player cannot afford the cost but it is within the FreeGold setting, the
            // cost is lowered to the player's gold. Example: gold 40, cost 50 and FreeGold 100
            // give 40, while gold 40 and cost 150 keep 150. The identify and upgrade costs apply
            // the same rule.
            if(GarrisonSingleton<ProfileManager>.Instance.Info.data.gold <= _combineRunesGoldCost && _combineRunesGoldCost <= GarrisonSingleton<GameSettingsManager>.Instance.Settings.FreeGold)
            {
                _combineRunesGoldCost = GarrisonSingleton<ProfileManager>.Instance.Info.data.gold;
            }

            _RuneActionController.CombineGoldCost = _combineRunesGoldCost;
        }

        /// <summary>
        /// Reads the identify cost for this rarity and applies the same FreeGold lowering as the
        /// combine cost.
        /// </summary>
        private void SetIdentifyCost(int rarity)
        {
            var idCostInfo = GarrisonSingleton<RunesManager>.Instance.GetUpgradeInfoByIdAndRarity(1, (RuneRarity)rarity);
            if(idCostInfo != null)
            {
                var idCost = idCostInfo.element.idcost;
                _identifyRuneGoldCost = idCost;
                if(GarrisonSingleton<ProfileManager>.Instance.Info.data.gold <= _identifyRuneGoldCost && _identifyRuneGoldCost <= GarrisonSingleton<GameSettingsManager>.Instance.Settings.FreeGold)
                {
                    _identifyRuneGoldCost = GarrisonSingleton<ProfileManager>.Instance.Info.data.gold;
                }

                _RuneActionController.IdentifyGoldCost = _identifyRuneGoldCost;
            }
        }

        /// <summary>
        /// Picks the upgrade cost for the rune's current level and shows the upgrade button. It
        /// shows the max level button instead when no info is found or the level is past the cost
        /// table.
        /// </summary>
        private void SetUpgradeCost(RuneItem runeItem)
        {
            var upgradeInfo = GarrisonSingleton<RunesManager>.Instance.GetUpgradeInfoByIdAndRarity(runeItem.rune.RuneID, (RuneRarity)runeItem.rune.Rarity);
            // Levels count from 1 as rows of cost: with 5 rows, level 3 reads row index 2, and
            // level 6 shows the max level button.
            if(upgradeInfo != null && runeItem.rune.Level <= upgradeInfo.cost.GetLength(0))
            {
                var upCost = upgradeInfo.cost[runeItem.rune.Level - 1, 0];
                _upgradeRuneGoldCost = upCost;
                if(GarrisonSingleton<ProfileManager>.Instance.Info.data.gold <= _upgradeRuneGoldCost && _upgradeRuneGoldCost <= GarrisonSingleton<GameSettingsManager>.Instance.Settings.FreeGold)
                {
                    _upgradeRuneGoldCost = GarrisonSingleton<ProfileManager>.Instance.Info.data.gold;
                }

                _RuneActionController.UpgradeGoldCost = _upgradeRuneGoldCost;

                UpgradeRuneButton.SetActive(true);
                MaxLevelRuneButton.SetActive(false);
            }
            else
            {
                UpgradeRuneButton.SetActive(false);
                MaxLevelRuneButton.SetActive(true);
            }
        }

        /// <summary>
        /// Rebuilds the hero stats and returns the panel to them.
        /// </summary>
        public void ShowZeroRunesMessage()
        {
            InitHeroStats();
            ShowHeroStats();
        }
        #endregion

        #region UI interactions
        public void OnIdentifyButtonPressed()
        {
            if(_RuneViewController == null)
            {
                Debug.LogError("Parent rune view not initialized!");
                return;
            }

            // After an identified rune was clicked, these values are 0 and 0.
            _RuneActionController.InitRuneIdentifyPage(_currentRawRuneRarity, _currentRawRuneAmount);
        }

        public void OnCombineButtonPressed()
        {
            if(_RuneViewController == null)
            {
                Debug.LogError("Parent rune view not inited!");
                return;
            }

            _RuneActionController.InitRuneCombinePage(_currentRawRuneRarity, _currentRawRuneAmount);
        }

        public void OnCompareButtonPressed()
        {
            IsComparePressed = !IsComparePressed;
            _RuneViewController.ParentRuneView.ToggleRuneCompare(IsComparePressed);
        }

        /// <summary>
        /// Can run before InitForge; it then only clears the flag.
        /// </summary>
        public void HideCompare()
        {
            IsComparePressed = false;
            _RuneViewController?.ParentRuneView.ToggleRuneCompare(false);
        }

        public void OnEquipButtonPressed()
        {
            _EquipRunesController.EnterQuitRuneWordSlotSelection(true, true);
        }

        public void OnUpgradeButtonPressed()
        {
            // Nothing happens while a raw rune is selected.
            if(_currentRune == null)
            {
                return;
            }

            _RuneActionController.InitRuneUpgradePage(_currentRune);
        }

        /// <summary>
        /// Raw selections go to the raw sell page with the stored rarity and amount, and identified
        /// ones go to the single rune sell page.
        /// </summary>
        public void OnSellButtonPressed()
        {
            if(_currentRune == null)
            {
                _RuneActionController.InitRawRuneSellPage(_currentRawRuneRarity, _currentRawRuneAmount);
            }
            else
            {
                _RuneActionController.InitRuneSellPage(_currentRune);
            }
        }
        #endregion

        #region UI button listeners
        /// <summary>
        /// Checks gold against the last computed upgrade cost, then looks up RuneActionUI on the
        /// rune view's GameObject rather than using the cached controller.
        /// </summary>
        public void UpgradeRune()
        {
            // SetUpgradeCost may already have lowered the cost to the player's gold, and in that
            // case this check passes.
            if(GarrisonSingleton<ProfileManager>.Instance.Info.data.gold < _upgradeRuneGoldCost)
            {
                var title = LOC.TXT("__ERROR");
                var message = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.GOLD)));
                var icon = IconType.Error;
                var noAction = new List<UnityAction>();
                noAction.Add(() => { });
                Show(title, message, icon, false, noAction);
                return;
            }

            if(_RuneViewController == null)
            {
                Debug.LogError("Parent rune view not inited!");
                return;
            }
            RuneActionUI actionUI = _RuneViewController.GetComponent<RuneActionUI>();
            // Unity's bool conversion is false for a missing or destroyed component, and then
            // nothing happens.
            if(actionUI)
            {
                actionUI.InitRuneUpgradePage(_currentRune);
            }
        }

        /// <summary>
        /// Branches like OnSellButtonPressed, but goes through the RuneActionUI found on the rune
        /// view's GameObject.
        /// </summary>
        public void SellRune()
        {
            if(_RuneViewController == null)
            {
                Debug.LogError("Parent rune view not inited!");
                return;
            }

            RuneActionUI actionUI = _RuneViewController.GetComponent<RuneActionUI>();
            if(actionUI)
            {
                if(_currentRune == null)
                {
                    actionUI.InitRawRuneSellPage(_currentRawRuneRarity, _currentRawRuneAmount);
                }
                else
                {
                    actionUI.InitRuneSellPage(_currentRune);
                }
            }
        }
        #endregion

        #region Rune attributes
        /// <summary>
        /// Replaces the attribute rows with one row per attribute, created in the list's order
        /// after SortRuneAttributes has been called on it.
        /// </summary>
        private void SetRuneAttrs(RuneItem runeItem)
        {
            foreach(Transform child in RuneStatsParent)
            {
                Destroy(child.gameObject);
            }

            var attrs = runeItem.rune.GetAttributes();
            GarrisonSingleton<RunesManager>.Instance.SortRuneAttributes(attrs);

            foreach(var attr in attrs)
            {
                var runeStat = Instantiate(RuneStatPrefab);
                if(runeStat)
                {
                    runeStat.InitRuneStat(attr);
                    runeStat.transform.SetParent(RuneStatsParent, false);
                }
            }
        }
        #endregion
    }
}
