/*
 * Shows a hero's stats in a tavern panel and runs its unlock and level-up flows. UpdateTroopInfo
 * rebuilds one stat row per TavernHeroStatType. It then loads either the store unlock price or the
 * next-level combine cost, and fills in current values and next-level gains. Pressing upgrade puts
 * the rows into upgrade mode. Confirming checks soul stone and gold against the combine's first
 * and second source items, sends a combine request and turns on the screen block; unlocking asks
 * for confirmation and sends a store action the same way. UpgradeHeroInfoView reloads the panel
 * after an upgrade for the matching troop, and _troopIsMaxLevel and _HeroStoreItemInfo carry state
 * from the refresh to the button handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.LanvoFen.NMOperation;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.World
{
    public class TavernStatsViewUI : TavernPanel
    {
        [Header("Prefabs")]
        public TavernHeroStat HeroStatPrefab;

        [Header("Hero Stats Elements")]
        public Transform HeroStatsParent;
        /// <summary>
        /// Rebuilt from scratch by CreateStats, holding one row per enum value; every later step
        /// indexes it by stat type, so it must exist before InitHeroStatUI runs.
        /// </summary>
        private Dictionary<TavernHeroStatType, TavernHeroStat> HeroStatsMap;

        [Header("Hero Upgrade UI Fields")]
        public GameObject UpgradeConfirmButtonGroup;
        public GameObject MaxLevelDisplayGroup;
        public Text LevelUpGoldAmount;
        public Text LevelUpSoulStoneAmount;

        public GameObject GoldCostParent;
        public GameObject SoulStoneCostParent;

        public Text UpgradeLevelText;

        [Header("Upgrade Buttons")]
        public UIButtonController UpgradeButton;
        public UIButtonController UnlockButton;
        public UIButtonController ConfirmButton;

        public GameObject BackgroundButton;

        /// <summary>
        /// Set by LoadTroopUnlockCost; null when the store lookup does not yield exactly one entry,
        /// which turns OnUnlockButtonPressed into a no-op.
        /// </summary>
        private StoreItemInfo _HeroStoreItemInfo;

        private bool _upgradeButtonPressed = false;
        /// <summary>
        /// InitUpgradeCostAndButtons writes this first and InitNextLevelHeroStats then overwrites
        /// it, so the later value is the one OnUpgradeButtonPressed reads.
        /// </summary>
        private bool _troopIsMaxLevel = false;
        
        [Header("Art Assets")]
        public AttrImageObject attrIconImageObject;

        /// <summary>
        /// Destroy only removes the old rows at the end of the frame, so the new rows are added
        /// alongside them until then.
        /// </summary>
        void CreateStats()
        {
            // clear previous hero stat UI
            foreach (Transform child in HeroStatsParent)
            {
                // destroy gameObject
                Destroy(child.gameObject);
            }

            // create new stat lines
            HeroStatsMap = new Dictionary<TavernHeroStatType, TavernHeroStat>();
            foreach (TavernHeroStatType statType in Enum.GetValues(typeof(TavernHeroStatType)))
            {
                TavernHeroStat newTavernHeroStat = Instantiate(HeroStatPrefab);
                Sprite attIconSprite = attrIconImageObject.GetHeroStatIconFromStatType(statType);
                // The localization key is "__" plus the enum name, e.g. HP gives "__HP".
                string statLabelText = LOC.TXT("__" + statType.ToString());

                newTavernHeroStat.InitStat(statLabelText, attIconSprite);
                HeroStatsMap.Add(statType, newTavernHeroStat);

                // worldPositionStays false keeps the prefab's local layout instead of preserving
                // its world position under the new parent.
                newTavernHeroStat.transform.SetParent(HeroStatsParent, false);
            }
            
            // This also hides UnlockButton and shows UpgradeButton, which is why UpdateTroopInfo
            // sets the button states again afterwards.
            ToggleUpgradeUI(false);
        }

        public override void UpdateTroopInfo(TroopItem troopItem, bool isEnabled)
        {
            base.UpdateTroopInfo(troopItem, isEnabled);

            CreateStats();

            _upgradeButtonPressed = false;
            _troopIsMaxLevel = false;

            // A locked troop gets only the unlock button and an enabled one gets only the upgrade
            // button; confirm stays hidden until upgrade is pressed.
            UnlockButton.gameObject.SetActive(!isEnabled);
            UpgradeButton.gameObject.SetActive(isEnabled);
            ConfirmButton.gameObject.SetActive(false);

            if (isEnabled)
            {
                InitUpgradeCostAndButtons(troopItem);
            }
            else
            {
                InitUnlockCost(troopItem);
            }

            // Runs after the cost setup because InitNextLevelHeroStats can switch to the max-level
            // display and overwrite _troopIsMaxLevel.
            InitHeroStatUI(troopItem);
        }

        void InitUnlockCost(TroopItem troopItem)
        {
            LoadTroopUnlockCost();

            UpgradeConfirmButtonGroup.SetActive(true);
            MaxLevelDisplayGroup.SetActive(false);
            GoldCostParent.SetActive(false);
            SoulStoneCostParent.SetActive(true);

            // When the lookup failed, the soul stone amount keeps whatever text it had before.
            if (_HeroStoreItemInfo == null)
            {
                return;
            }

            // "##,0" adds group separators and keeps at least one digit: 12500 becomes "12,500"
            // (separator per culture) and 0 becomes "0".
            LevelUpSoulStoneAmount.text = _HeroStoreItemInfo.cost[0].quantity.ToString("##,0");
        }

        private void CancelConfirm()
        {
            // ToggleUpgradeUI always hides the unlock button, so the button states are restored
            // from _isEnabled right after it.
            ToggleUpgradeUI(false);

            UnlockButton.gameObject.SetActive(!_isEnabled);
            UpgradeButton.gameObject.SetActive(_isEnabled);
            ConfirmButton.gameObject.SetActive(false);

            BackgroundButton.SetActive(false);
        }

        void LoadTroopUnlockCost()
        {
            List<StoreItemInfo> heroList = StoreItemManager.Instance.GetStoreItemsByType(m_troopItem.TroopType);
            // Exactly one store entry is required; zero or several entries clear the cached item
            // and show an error.
            if (heroList != null && heroList.Count == 1)
            {
                _HeroStoreItemInfo = heroList[0];
            }
            else
            {
                _HeroStoreItemInfo = null;

                UIMessageView.Show(LOC.TXT("__ERROR"), LOC.TXT("__" + m_troopItem.TroopType.ToString()) + " " + LOC.TXT("__NOTAVAILABLE"), UIMessageView.IconType.Error, false, new List<UnityEngine.Events.UnityAction>() { () => { } });
            }
        }

        void InitUpgradeCostAndButtons(TroopItem troopItem)
        {
            // Looks up the combine whose target is the next level, e.g. level 3 looks for the
            // combine that produces level 4; null switches to the max-level display.
            CombineInfo combine = CombineManager.Instance.GetCombineForTargetTroopLevel(troopItem.ItemId, troopItem.level + 1);
            if (combine == null)
            {
                UpgradeConfirmButtonGroup.SetActive(false);
                MaxLevelDisplayGroup.SetActive(true);
                Debug.LogWarning("Can not find the specific level up combine for this troop.");
            }
            else
            {
                UpgradeConfirmButtonGroup.SetActive(true);
                MaxLevelDisplayGroup.SetActive(false);

                // Index 0 is shown as the soul stone cost and index 1 as gold; UpgradeHeroRequest
                // checks the same indices.
                LevelUpSoulStoneAmount.text = combine.sourceItems[0].quantity.ToString("##,0");
                LevelUpGoldAmount.text = combine.sourceItems[1].quantity.ToString("##,0");

                GoldCostParent.SetActive(true);
                SoulStoneCostParent.SetActive(true);
            }

            _troopIsMaxLevel = combine == null;
        }

        void InitHeroStatUI(TroopItem troopItem)
        {
            InitBaseHeroStats(troopItem);
            InitNextLevelHeroStats(troopItem);
        }

        void InitBaseHeroStats(TroopItem troopItem)
        {
            bool canHeal = TroopsManager.CanTroopTypeHeal(troopItem.TroopType);
            bool canAttack = TroopsManager.CanTroopTypeAttack(troopItem.TroopType);
            bool isBuilding = TroopsManager.IsTroopTypeABuilding(troopItem.TroopType);

            // These two troop types hide the range and attack speed rows.
            bool isDragon = troopItem.TroopType == ItemIDRef.DIVINER || troopItem.TroopType == ItemIDRef.STORM;
            
            // HP and defense are always shown; the other rows depend on what the troop type can
            // do.
            HeroStatsMap[TavernHeroStatType.HP].gameObject.SetActive(true);
            HeroStatsMap[TavernHeroStatType.DEFENSE].gameObject.SetActive(true);
            HeroStatsMap[TavernHeroStatType.ATTACK].gameObject.SetActive(canAttack);
            HeroStatsMap[TavernHeroStatType.HEALING].gameObject.SetActive(canHeal);
            HeroStatsMap[TavernHeroStatType.RANGE].gameObject.SetActive(!isDragon);
            HeroStatsMap[TavernHeroStatType.ATTACKSPEED].gameObject.SetActive(!isDragon);
            HeroStatsMap[TavernHeroStatType.CRITICALDAMAGE].gameObject.SetActive(!isBuilding);
            HeroStatsMap[TavernHeroStatType.CRITICALDAMAGECHANCE].gameObject.SetActive(!isBuilding);
            HeroStatsMap[TavernHeroStatType.MOVESPEED].gameObject.SetActive(!isBuilding);
            
            // Amounts are written to hidden rows too, so showing a row later needs no extra
            // update.
            HeroStatsMap[TavernHeroStatType.HP].SetStatAmount(troopItem.troopInfo.element.hp.ToString());
            HeroStatsMap[TavernHeroStatType.ATTACK].SetStatAmount(troopItem.troopInfo.element.atk.ToString());
            HeroStatsMap[TavernHeroStatType.DEFENSE].SetStatAmount(troopItem.troopInfo.element.def.ToString());
            HeroStatsMap[TavernHeroStatType.HEALING].SetStatAmount(troopItem.troopInfo.element.healing.ToString());
            HeroStatsMap[TavernHeroStatType.RANGE].SetStatAmount(troopItem.troopInfo.attackRange.ToString());
            HeroStatsMap[TavernHeroStatType.ATTACKSPEED].SetStatAmount(troopItem.troopInfo.element.hitspeed.ToString());
            // critdmgpct is stored as the extra fraction over normal damage: 0.5 gives (1.5 × 100)
            // = "150.0%"; critchance 0.125 gives "12.50%".
            HeroStatsMap[TavernHeroStatType.CRITICALDAMAGE].SetStatAmount(((troopItem.troopInfo.element.critdmgpct + 1) * 100).ToString("F1") + "%");
            HeroStatsMap[TavernHeroStatType.CRITICALDAMAGECHANCE].SetStatAmount((troopItem.troopInfo.element.critchance * 100).ToString("F2") + "%");
            HeroStatsMap[TavernHeroStatType.MOVESPEED].SetStatAmount(troopItem.troopInfo.element.speed.ToString());
            
            // Set up alternate row colors
            bool darkGray = true;
            // Only visible rows take part in the striping, so hidden rows leave no gap in the
            // pattern; the first visible row gets the dark background.
            foreach (TavernHeroStat statObj in HeroStatsMap.Values)
            {
                if (statObj.gameObject.activeSelf)
                {
                    statObj.ToggleBackground(darkGray);
                    darkGray = !darkGray;
                }
            }
        }

        void InitNextLevelHeroStats(TroopItem troopItem)
        {
            int nextLevel = troopItem.level + 1;

            TroopInfo nextLevelTroopInfo = TroopsManager.Instance.GetTroopByItemIdAndLevel(troopItem.ItemId, nextLevel);

            // Counts as max level only when no next-level data exists and the level is above 0.
            _troopIsMaxLevel = nextLevelTroopInfo == null && troopItem.level > 0;
            if (_troopIsMaxLevel)
            {
                UpgradeConfirmButtonGroup.SetActive(false);
                MaxLevelDisplayGroup.SetActive(true);

                return;
            }
            MaxLevelDisplayGroup.SetActive(false);

            // E.g. level 2 shows "▲ " plus the localized level word and "3".
            UpgradeLevelText.text = "▲ " + LOC.TXT("__LV") + nextLevel;

            // The gain is measured against troopInfoBase, not troopInfo, which supplies the
            // current value in the row; e.g. 1200 next against 1000 base gives "+200", and no
            // change gives an empty string.
            int hpDiff = nextLevelTroopInfo.element.hp - troopItem.troopInfoBase.element.hp;
            string hpDiffStr = hpDiff == 0 ? string.Empty : "+" + hpDiff;
            HeroStatsMap[TavernHeroStatType.HP].SetUpgradeAmount(hpDiffStr);

            int defDiff = nextLevelTroopInfo.element.def - troopItem.troopInfoBase.element.def;
            string defDiffStr = defDiff == 0 ? string.Empty : "+" + defDiff;
            HeroStatsMap[TavernHeroStatType.DEFENSE].SetUpgradeAmount(defDiffStr);

            // Gains are filled only for the healing and attack rows that InitBaseHeroStats shows
            // for this troop type.
            if (TroopsManager.CanTroopTypeHeal(troopItem.TroopType))
            {
                float healDiff = nextLevelTroopInfo.element.healing - troopItem.troopInfoBase.element.healing;
                // Healing is a float, so Approximately treats a tiny rounding difference as no
                // gain.
                string healDiffStr = Mathf.Approximately(healDiff, 0.0f) ? string.Empty : "+" + healDiff;
                HeroStatsMap[TavernHeroStatType.HEALING].SetUpgradeAmount(healDiffStr);
            }

            if (TroopsManager.CanTroopTypeAttack(troopItem.TroopType))
            {
                int atkDiff = nextLevelTroopInfo.element.atk - troopItem.troopInfoBase.element.atk;
                string atkDiffStr = atkDiff == 0 ? string.Empty : "+" + atkDiff;
                HeroStatsMap[TavernHeroStatType.ATTACK].SetUpgradeAmount(atkDiffStr);
            }
        }

        public void OnUpgradeButtonPressed()
        {
            // Guards against entering upgrade mode when no next level exists.
            if (_troopIsMaxLevel)
            {
                Debug.LogError("Trying to upgrade at Max Level!!");
                return;
            }

            ToggleUpgradeUI(true);

            // CancelConfirm hides this background button again.
            BackgroundButton.gameObject.SetActive(true);
        }

        public void OnUnlockButtonPressed()
        {
            if (_HeroStoreItemInfo == null)
            {
                return;
            }

            // Only the first cost entry is checked and shown. In the dialog, the first action
            // sends the unlock request and the second does nothing.
            if (ProfileManager.Instance.EnoughCurrency(_HeroStoreItemInfo.cost[0].currencyType, _HeroStoreItemInfo.cost[0].quantity))
            {
                UIMessageView.Show(LOC.TXT("__UNLOCKHERO_TITLE"),
                    string.Format(LOC.TXT("__UNLOCKHERO_PRE") + " {0} " + LOC.TXT("__UNLOCKHERO_POST") + " {1}?",
                        _HeroStoreItemInfo.cost[0].quantity.ToString("##,0")+" "+ LOC.TXT(LocalizedStrings.GetCurrencyLOC(_HeroStoreItemInfo.cost[0].currencyType)),
                        LOC.TXT("__" + m_troopItem.TroopType.ToString())),
                    UIMessageView.IconType.Info, false, new List<UnityEngine.Events.UnityAction>() { UnlockHeroRequest, () => { } });
            }
            else
            {
                // Nested formatting: the inner Format fills in the price and hero name, and the
                // outer one puts the currency name into the not-enough sentence.
                UIMessageView.Show(LOC.TXT("__ERROR"), string.Format(string.Format(LOC.TXT("__UNLOCKHERO_PRE") + " {0} " + LOC.TXT("__UNLOCKHERO_POST") + " {1}. ",
                           _HeroStoreItemInfo.cost[0].quantity.ToString("##,0") + " " + LOC.TXT(LocalizedStrings.GetCurrencyLOC(_HeroStoreItemInfo.cost[0].currencyType)),
                           LOC.TXT("__" + m_troopItem.TroopType.ToString())) + LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(_HeroStoreItemInfo.cost[0].currencyType))),
                    UIMessageView.IconType.Error, false, new List<UnityEngine.Events.UnityAction>() { () => { } });
            }
        }

        void UnlockHeroRequest()
        {
            var unlockHeroRequest = StoreAction.CreateCommand<StoreAction>();
            // Uses the store id of the entry cached by LoadTroopUnlockCost.
            unlockHeroRequest.Request.StoreActionID = _HeroStoreItemInfo.element.storeid;

            NetworkManager.Instance.QueryServerEvent(unlockHeroRequest, false);

            UIMessageView.ToggleBlockScreen(true);

        }

        /// <summary>
        /// Switches every row, the level-up label and the upgrade and confirm buttons between
        /// normal and upgrade mode; the unlock button is always hidden, so callers showing a locked
        /// troop must turn it back on.
        /// </summary>
        private void ToggleUpgradeUI(bool enableUpgradeUI)
        {
            // Change Visibility of Current and New Stats
            foreach (TavernHeroStat statObj in HeroStatsMap.Values)
            {
                statObj.ToggleUpgrade(enableUpgradeUI);
            }

            // Enable Upgrade Number on Lv Number
            UpgradeLevelText.gameObject.SetActive(enableUpgradeUI);

            //The UnlockButton only appears when the troop is not enabled and is clickable.
            UnlockButton.gameObject.SetActive(false);

            // Initial State; Upgrade Number Unvisable and Upgrade Button Visable; Cancel Confirm Buttons Not Visable
            UpgradeButton.gameObject.SetActive(!enableUpgradeUI);

            // Upgrade Behavior; Upgrade Number Visable, Upgrade Button Unvisable and Confirm Buttons Visable
            ConfirmButton.gameObject.SetActive(enableUpgradeUI);
        }

        public void OnConfirmButtonPressed()
        {
            // Leaves upgrade mode before sending, so the rows go back to normal even if a currency
            // check below stops the request.
            ToggleUpgradeUI(false);
            UpgradeHeroRequest();
        }

        void UpgradeHeroRequest()
        {
            var combineRequest = CombineAction.CreateCommand<CombineAction>();
            // The combine is looked up again here instead of reusing the one found during refresh.
            var combineInfo = CombineManager.Instance.GetCombineForTargetTroopLevel(m_troopItem.ItemId, m_troopItem.level + 1);
            if(combineInfo == null)
            {
                Debug.LogError("No combines of soul stone can be found!");
                return;
            }

            // Soul stone is checked before gold, so if both are short, only the soul stone message
            // appears.
            if (ProfileManager.Instance.Info.data.soulstone< combineInfo.sourceItems[0].quantity)
            {
                UIMessageView.Show(LOC.TXT("__ERROR"), string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.SOULSTONE))),
               UIMessageView.IconType.Error, false, new List<UnityEngine.Events.UnityAction>() { () => { } });
                return;
            }

            if (ProfileManager.Instance.Info.data.gold < combineInfo.sourceItems[1].quantity)
            {
                UIMessageView.Show(LOC.TXT("__ERROR"), string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.GOLD))),
               UIMessageView.IconType.Error, false, new List<UnityEngine.Events.UnityAction>() { () => { } });
                return;
            }

            // The server receives only the combine id; the cost shown to the player comes from the
            // same combine record.
            combineRequest.Request.CombineID = combineInfo.element.combineid;
            NetworkManager.Instance.QueryServerEvent(combineRequest, false);

            UIMessageView.ToggleBlockScreen(true);
        }

        public void UpgradeHeroInfoView(int troopItemID, int troopLevel)
        {
            // Responses for other troops are ignored; the matching troop is reloaded from the
            // inventory to pick up its new level.
            if (troopItemID == m_troopItem.ItemId)
            {

                m_troopItem = InventoryManager.Instance.GetItemById(troopItemID) as TroopItem;
                if (m_troopItem == null)
                {
                    Debug.LogError("Can not find troop by id.");
                    return;
                }

                // The refresh goes through the tavern view's m_infoView rather than through this
                // instance directly.
                WorldManager.Instance._UI._TavernView.m_infoView.UpdateTroopInfo(m_troopItem, true);
                WorldManager.Instance._UI._TavernView.UpgradeTroopResponse();

                // The success text is the purchase-success string followed by the troop name and
                // the upgrade word.
                UIMessageView.Show(LOC.TXT("__INFO"), string.Format(LOC.TXT("__BUYSUCCEED") + "{0} {1}", LOC.TXT(m_troopItem.Name), LOC.TXT("__UPGRADE") ),
              UIMessageView.IconType.Info, false, new List<UnityEngine.Events.UnityAction>() { () => { } });
            }
        }

        /// <summary>
        /// Closing only leaves upgrade mode and restores the normal button states.
        /// </summary>
        public override void ClosePanel()
        {
            CancelConfirm();
        }
    }
}
