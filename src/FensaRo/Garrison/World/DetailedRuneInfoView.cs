/*
 * Fills a rune detail panel from one RuneItem: localized name and rarity, one stat row per
 * attribute in a fixed display order, body and symbol sprites, and a row of stars for the level.
 * InitRuneInfo is the single entry point; it also rewires the one action button, so equipped runes
 * get an upgrade action and unequipped runes start slot selection in ParentRunesView. Clicks on
 * the tavern view start a coroutine that waits until end of frame and then closes selection,
 * unless a click on this panel or DisableOutsidePointerClick has set _IsClickingInfo in the
 * meantime.
 */
using UnityEngine;
using UnityEngine.UI;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.World
{
    public class DetailedRuneInfoView : MonoBehaviour, IPointerClickHandler
    {
        [Header("Rune Info Fields")]
        public Text RuneNameText;
        public Text RuneRarityText;
        public Image RuneBaseImage;
        public Image RuneImage;
        /// <summary>
        /// Star i is lit when i &lt; rune level, so Level 3 lights stars 0, 1 and 2 and leaves the
        /// rest inactive.
        /// </summary>
        public Image[] RuneStars = new Image[5];
        public Transform RuneInfoParent;

        [Header("Rune Action Button")]
        public Button EquipRemoveButton;
        public Text EquipButtonText;
        public GameObject RuneUpgradeInfoButtonGroup;
        public Text RuneUpgradeCost;

        [Header("Art Assets")]
        public RuneImageObject RuneImageAssets;
        public MenuImageObject MenuImageAssets;

        [Header("Prefabs")]
        public GameObject SingleRuneInfo;

        [HideInInspector] public RuneItem MyRuneItem;
        public TavernRunesViewUI ParentRunesView;
        public RuneActionUI RuneActionPopup;

        /// <summary>
        /// Stat rows keyed by attribute id; InitRuneInfo fills it and SortDetailedRuneAttrs reads
        /// it to reorder rows, so it is cleared at each init to drop the previous rune's rows.
        /// </summary>
        private Dictionary<int, SingleRuneStat> _DetailedRuneStats = new Dictionary<int, SingleRuneStat>();

        /// <summary>
        /// Set by a click on this panel, consumed and reset by DetectOutsidePointerClick, which
        /// then skips closing for that click.
        /// </summary>
        private bool _IsClickingInfo;

        int MyRuneItemSlot;

        private void Awake()
        {
            NullCheck();
        }

        /// <summary>
        /// Only logs an error; the component stays enabled and later code still uses whichever
        /// references are missing.
        /// </summary>
        private void NullCheck()
        {
            if (!RuneNameText || !RuneInfoParent || !EquipRemoveButton || !RuneImage || RuneStars.Length == 0 || !SingleRuneInfo)
            {
                Debug.LogError("Detailed Rune Info View is not initialized correctly!");
            }
        }

        public void InitRuneInfo(int slot, RuneItem targetRuneItem, bool isEquipped)
        {
            // The EventTrigger is added only when the tavern view has none yet, so repeated inits
            // register ClickTavernView once rather than once per call.
            if (!WorldManager.Instance._UI._TavernView.GetComponent<EventTrigger>())
            {
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerClick;
                entry.callback.AddListener((data) => ClickTavernView());
                EventTrigger trigger = WorldManager.Instance._UI._TavernView.gameObject.AddComponent<EventTrigger>();
                trigger.triggers.Add(entry);
            }

            _DetailedRuneStats.Clear();

            MyRuneItemSlot = slot;
            MyRuneItem = targetRuneItem;

            RuneNameText.text = LOC.TXT(MyRuneItem.itemInfo.element.name);
            RuneRarityText.text = LOC.TXT("__RARITY_" + MyRuneItem.rune.Rarity.ToString());

            //********* attrs ************
            foreach (Transform t in RuneInfoParent)
            {
                // Destroy is deferred to the end of the frame, so old rows are still children
                // while new ones are added; the sorting below moves the new rows to the front.
                Destroy(t.gameObject);
            }

            foreach (var attr in MyRuneItem.rune.GetAttributes())
            {
                GameObject go = Instantiate(SingleRuneInfo);
                // Only the first attribute with a given AttrID gets a row; later duplicates are
                // not shown.
                if (!_DetailedRuneStats.ContainsKey(attr.AttrID))
                {
                    SingleRuneStat srs = go.GetComponent<SingleRuneStat>();
                    if (srs)
                    {
                        srs.InitRuneStat(attr);
                        // Passing false keeps the prefab's local layout values instead of its
                        // world position.
                        srs.transform.SetParent(RuneInfoParent, false);
                        _DetailedRuneStats.Add(attr.AttrID, srs);
                    }
                }
            }
            SortDetailedRuneAttrs();

            EquipRemoveButton.transform.parent.gameObject.SetActive(true);
            EquipRemoveButton.enabled = true;
            EquipRemoveButton.image.enabled = true;
            // Equipped runes show the upgrade cost and a purple button; unequipped runes show the
            // equip text and a green button.
            RuneUpgradeInfoButtonGroup.SetActive(isEquipped);
            EquipButtonText.gameObject.SetActive(!isEquipped);
            EquipRemoveButton.image.sprite = isEquipped ? MenuImageAssets.buttonPurple : MenuImageAssets.buttonGreen;
            if (isEquipped)
            {
                var upgradeInfo = GarrisonSingleton<RunesManager>.Instance.GetUpgradeInfoByIdAndRarity(MyRuneItem.rune.RuneID, (RuneRarity)MyRuneItem.rune.Rarity);
                // The cost row is Level - 1, so Level must not exceed the row count: with 4 cost
                // rows, Level 4 reads row 3 and Level 5 hides the button.
                if (upgradeInfo != null && MyRuneItem.rune.Level <= upgradeInfo.cost.GetLength(0))
                {
                    RuneUpgradeCost.text = upgradeInfo.cost[MyRuneItem.rune.Level - 1, 0].ToString();
                    // Clearing before adding keeps listeners from earlier inits from piling up as
                    // the panel is reused.
                    EquipRemoveButton.onClick.RemoveAllListeners();
                    EquipRemoveButton.onClick.AddListener(() => {
                        UpgradeRune();
                        SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_RUNE_GENERAL);
                    });
                }
                else
                {
                    // With no upgrade info or no cost row for this level, the whole button group
                    // is hidden and left without a handler.
                    EquipRemoveButton.transform.parent.gameObject.SetActive(false);
                    EquipRemoveButton.onClick.RemoveAllListeners();
                }
            }
            else
            {
                EquipRemoveButton.onClick.RemoveAllListeners();
                EquipRemoveButton.onClick.AddListener(() => {
                    ParentRunesView.EnterQuitRuneWordSlotSelection(true, true);
                    SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_RUNE_GENERAL);
                });
            }

            //***************** IMAGES ****************
            RuneBaseImage.sprite = RuneImageAssets.GetRuneBodyImgFromRarity(MyRuneItem.rune.Rarity);
            RuneImage.sprite = RuneImageAssets.GetRuneSymbolFromRuneId(MyRuneItem.rune.RuneID);

            for (int i = 0; i < RuneStars.Length; i++)
            {
                if (i < MyRuneItem.rune.Level)
                {
                    RuneStars[i].sprite = RuneImageAssets.RarityStarActive;
                }
                else
                {
                    RuneStars[i].sprite = RuneImageAssets.RarityStarInactive;
                }
            }

            // The panel becomes visible only after every field is set.
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Looks up the upgrade info again at click time and compares gold to column 0 of the
        /// current level's cost row; if gold is short it shows an error dialog and stops, otherwise
        /// it opens the tavern's upgrade popup for this rune, provided RuneActionPopup is assigned.
        /// </summary>
        private void UpgradeRune()
        {
            var upgradeInfo = GarrisonSingleton<RunesManager>.Instance.GetUpgradeInfoByIdAndRarity(MyRuneItem.rune.RuneID, (RuneRarity)MyRuneItem.rune.Rarity);
            if (GarrisonSingleton<ProfileManager>.Instance.Info.data.gold < upgradeInfo.cost[MyRuneItem.rune.Level - 1, 0])
            {
                string title = LOC.TXT("__ERROR");
                string info = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(Utils.MySqlSerialization.CurrencyType.Gold)));
                UIMessageView.IconType icon = UIMessageView.IconType.Error;
                List<UnityEngine.Events.UnityAction> actions = new List<UnityEngine.Events.UnityAction>();
                // The dialog gets a single action that does nothing.
                actions.Add(() => { });
                UIMessageView.Show(title, info, icon, false, actions);
                return;
            }
            if (RuneActionPopup)
            {
                WorldManager.Instance._UI._TavernView.ShowRuneUpgradePopup();
                RuneActionPopup.InitRuneUpgradePage(MyRuneItem);
            }
        }

        #region world UI related stuffs
        public void ClickTavernView()
        {
            // Clicks on the tavern view are ignored while this panel is hidden.
            if (!gameObject.activeSelf) return;
            StartCoroutine(DetectOutsidePointerClick());
        }

        public void OnPointerClick(PointerEventData data)
        {
            _IsClickingInfo = true;
        }

        public void DisableOutsidePointerClick()
        {
            _IsClickingInfo = true;
        }

        private IEnumerator DetectOutsidePointerClick()
        {
            // Waiting until end of frame lets a click on the panel in the same frame set the flag
            // before it is checked.
            yield return new WaitForEndOfFrame();
            if (_IsClickingInfo)
            {
                _IsClickingInfo = false;
                yield break;
            }
            else
            {
                ParentRunesView.EnterQuitRuneWordSlotSelection(false, true);
            }
        }
        #endregion

        /// <summary>
        /// Puts rows in a fixed order, HP first and Rune_Roll last, each present row taking the
        /// next index from 0: a rune with only Attack_ATK and HP gets HP at 0 and Attack_ATK at 1.
        /// Rows for other attribute ids stay after these.
        /// </summary>
        void SortDetailedRuneAttrs()
        {
            int index = 0;
            if (_DetailedRuneStats.ContainsKey((int)SingleRuneAttributeType.HP))
            {
                _DetailedRuneStats[(int)SingleRuneAttributeType.HP].transform.SetSiblingIndex(index++);
            }

            if (_DetailedRuneStats.ContainsKey((int)SingleRuneAttributeType.Casting_Speed))
            {
                _DetailedRuneStats[(int)SingleRuneAttributeType.Casting_Speed].transform.SetSiblingIndex(index++);
            }

            if (_DetailedRuneStats.ContainsKey((int)SingleRuneAttributeType.Attack_Speed))
            {
                _DetailedRuneStats[(int)SingleRuneAttributeType.Attack_Speed].transform.SetSiblingIndex(index++);
            }

            if (_DetailedRuneStats.ContainsKey((int)SingleRuneAttributeType.Movement_Speed))
            {
                _DetailedRuneStats[(int)SingleRuneAttributeType.Movement_Speed].transform.SetSiblingIndex(index++);
            }

            if (_DetailedRuneStats.ContainsKey((int)SingleRuneAttributeType.Attack_ATK))
            {
                _DetailedRuneStats[(int)SingleRuneAttributeType.Attack_ATK].transform.SetSiblingIndex(index++);
            }

            if (_DetailedRuneStats.ContainsKey((int)SingleRuneAttributeType.Ability_ATK))
            {
                _DetailedRuneStats[(int)SingleRuneAttributeType.Ability_ATK].transform.SetSiblingIndex(index++);
            }

            if (_DetailedRuneStats.ContainsKey((int)SingleRuneAttributeType._Attack_Ability_ATK))
            {
                _DetailedRuneStats[(int)SingleRuneAttributeType._Attack_Ability_ATK].transform.SetSiblingIndex(index++);
            }

            if (_DetailedRuneStats.ContainsKey((int)SingleRuneAttributeType.Rune_Roll))
            {
                _DetailedRuneStats[(int)SingleRuneAttributeType.Rune_Roll].transform.SetSiblingIndex(index++);
            }
        }
    }
}
