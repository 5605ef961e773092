/*
 * Shows a detail panel for one rune word: its localized name, its attribute rows, the rune slots
 * it needs with which of them the player can fill from unequipped inventory runes, and an equip
 * button that unlocks once enough slots are picked. InitRuneWordInfo fills everything and must run
 * before CheckRuneWordSelectionReady, which reads MyRuneWord and _ParentView. A click on the
 * tavern view starts a one-frame check: if a click on this panel in the same frame set
 * _IsClickingInfo the panel stays open, otherwise QuitView closes it and tells the parent view to
 * leave slot selection.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class DetailedRuneWordInfoView : MonoBehaviour, IPointerClickHandler
    {
        [Header("UI Fields")]
        public Text RuneSetNameText;
        public Button EquipSwapButton;
        public Transform RuneWordInfoParent;
        /// <summary>
        /// RuneBGs, RuneContents and RuneIsOwned are indexed in parallel by slot, so each needs at
        /// least as many entries as the longest rune word shown.
        /// </summary>
        public Image[] RuneBGs;
        public Image[] RuneContents;
        public Image[] RuneIsOwned;
        public Text NotReadyForEquipText;
        public Text EquipRuneWordHint;
        public Image EquipLock;

        [Header("Prefabs")]
        public GameObject SingleRuneInfo;

        [Header("Art Assets")]
        public RuneImageObject RuneImageAssets;
        public MenuImageObject MenuImageAssets;

        [HideInInspector]
        public RuneWordInfo MyRuneWord;
        [HideInInspector]
        public SingleRuneWord MyRuneWordItem;

        private Dictionary<int, SingleRuneStat> _DetailedRuneWordStats = new Dictionary<int, SingleRuneStat>();
        private TavernRunesViewUI _ParentView;
        /// <summary>
        /// Set by a click on this panel or by DisableOutsidePointerClick, and consumed by
        /// DetectOutsidePointerClick to decide whether a tavern click closes the panel.
        /// </summary>
        private bool _IsClickingInfo;

        private int MyRuneItemSlot;
        
        private void Awake()
        {
            NullCheck();    
        }

        private void NullCheck()
        {
            if (!RuneWordInfoParent || !SingleRuneInfo)
            {
                Debug.LogError("Detailed Rune Set Info View is not initialized correctly!");
                return;
            }
        }

        // Use this for initialization
        void Start()
        {

        }

        /// <summary>
        /// Rebuilds the panel for targetRuneWord. A null targetRuneWordItem hides the equip button
        /// and hint; otherwise the button is shown, labelled and waiting for slots only when every
        /// rune is owned, and it stays disabled until CheckRuneWordSelectionReady reports a full
        /// selection.
        /// </summary>
        public void InitRuneWordInfo(RuneWordInfo targetRuneWord, TavernRunesViewUI parent, SingleRuneWord targetRuneWordItem)
        {

            

            // The trigger is added only when the tavern view has none, so later calls skip this
            // and ClickTavernView stays registered once.
            if (!WorldManager.Instance._UI._TavernView.GetComponent<EventTrigger>())
            {
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerClick;
                entry.callback.AddListener((x) => { ClickTavernView(); });
                EventTrigger test = WorldManager.Instance._UI._TavernView.gameObject.AddComponent<EventTrigger>();
                test.triggers.Add(entry);
            }

            // Hides every sibling panel, this one included; it is shown again after setup.
            foreach (Transform go in transform.parent)
            {
                go.gameObject.SetActive(false);
            }

            _DetailedRuneWordStats.Clear();

            if(MyRuneWordItem != null)
            {
                MyRuneWordItem.ToggleSelected(false);
            }

            MyRuneWord = targetRuneWord;
            MyRuneWordItem = targetRuneWordItem;

            _ParentView = parent;
            _IsClickingInfo = false;

            RuneSetNameText.text = LOC.TXT(targetRuneWord.runeWord.wordname);

            // Destroy is deferred to the end of the frame, so the old rows still exist while the
            // new ones are added and sorted.
            foreach (Transform child in RuneWordInfoParent)
            {
                Destroy(child.gameObject);
            }

            List<RuneWordAttrInfo> attrs = InventoryManager.Instance.GetRuneWordAttrsByRuneWord(MyRuneWord);

            // Null entries are skipped, and Dictionary.Add throws if two attributes share an
            // attrid, so each ID may appear only once.
            foreach (RuneWordAttrInfo attr in attrs)
            {
                if (attr == null)
                {
                    continue;
                }

                GameObject go = Instantiate(SingleRuneInfo);
                SingleRuneStat singleStat = go.GetComponent<SingleRuneStat>();

                if (singleStat)
                {
                    singleStat.InitRuneStat(attr);
                    singleStat.transform.SetParent(RuneWordInfoParent, false);

                    _DetailedRuneWordStats.Add(attr.runeWordAttr.attrid, singleStat);
                }
            }

            SortDetailedRuneAttrs();

            if(targetRuneWordItem == null)
            {
                EquipSwapButton.gameObject.SetActive(false);
                EquipRuneWordHint.text = string.Empty;
            } else
            {
                EquipSwapButton.gameObject.SetActive(true);

                // With all runes owned, the hint asks for one slot per rune and the button is left
                // disabled with no listener until CheckRuneWordSelectionReady wires it.
                if (InventoryManager.Instance.IsRuneWordRunesOwned(MyRuneWord))
                {
                    EquipRuneWordHint.text = string.Format(LOC.TXT("__SELECTRUNESLOTS"), MyRuneWord.runeIDs.Count);

                    EquipSwapButton.gameObject.SetActive(true);
                    Text SwapOrEquip = EquipSwapButton.GetComponentInChildren<Text>(true);

                    if (SwapOrEquip)
                    {
                        SwapOrEquip.gameObject.SetActive(true);
                        SwapOrEquip.text = LOC.TXT("__EQUIP");
                    }

                    EquipSwapButton.onClick.RemoveAllListeners();

                    EquipSwapButton.interactable = false;
                }
                else
                {
                    EquipRuneWordHint.text = string.Empty;

                    Text SwapOrEquip = EquipSwapButton.GetComponentInChildren<Text>(true);

                    if (SwapOrEquip)
                    {
                        SwapOrEquip.gameObject.SetActive(false);
                    }
                }
            }

            gameObject.SetActive(true);

            int ownedRuneFound = 0;

            List<RuneItem> ownedRunes = new List<RuneItem>(InventoryManager.Instance.GetAllRunes());

            int targetBestRarity = InventoryManager.Instance.GetRuneWordRarityByRuneWord(targetRuneWord);

            // Unique IDs already matched to a slot, so a rune word that repeats a rune ID needs a
            // separate owned copy for each slot.
            List<long> foundUniqueIDs = new List<long>();

            // Example: runeIDs [3, 3, 5] with one free rune 3 and one free rune 5 fills slots 0
            // and 2, leaves slot 1 unowned on the targetBestRarity background, and ends with
            // ownedRuneFound = 2, so the lock and the text "2/3" show and the button is red.
            for (int i = 0; i < targetRuneWord.runeIDs.Count; i++)
            {
                RuneBGs[i].transform.parent.gameObject.SetActive(true);
                RuneBGs[i].transform.gameObject.SetActive(true);
                RuneIsOwned[i].gameObject.SetActive(true);

                RuneContents[i].sprite = RuneImageAssets.GetRuneSymbolFromRuneId(targetRuneWord.runeIDs[i]);

                RuneItem validRune = ownedRunes.Find(x => x.rune.RuneID == targetRuneWord.runeIDs[i] && !x.isEquipped && !foundUniqueIDs.Contains(x.rune.UniqueID));

                if (validRune == null)
                {
                    RuneIsOwned[i].enabled = false;
                    RuneBGs[i].sprite = RuneImageAssets.GetRuneBodyImgFromRarity(targetBestRarity);
                } else
                {
                    foundUniqueIDs.Add(validRune.rune.UniqueID);

                    ownedRuneFound++;
                    RuneIsOwned[i].enabled = true;

                    // The rarity lookup receives the list before the claimed copy is removed
                    // below.
                    int tempRarity = InventoryManager.Instance.GetRuneRarityByRuneWordRarity(targetRuneWord.runeIDs[i], targetBestRarity, ownedRunes);
                    RuneBGs[i].sprite = RuneImageAssets.GetRuneBodyImgFromRarity(tempRarity);

                    int index = ownedRunes.IndexOf(validRune);

                    // Removes the claimed copy from this local list, which is a copy
                    // of the inventory, so the rarity lookup for later slots no longer counts it.
                    // The inventory itself is not changed.
                    ownedRunes.RemoveAt(index);
                }
            }

            EquipLock.gameObject.SetActive(ownedRuneFound < targetRuneWord.runeIDs.Count);
            NotReadyForEquipText.gameObject.SetActive(ownedRuneFound < targetRuneWord.runeIDs.Count);
            NotReadyForEquipText.text = ownedRuneFound.ToString() + "/" + targetRuneWord.runeIDs.Count.ToString();

            EquipSwapButton.image.sprite = ownedRuneFound < targetRuneWord.runeIDs.Count ? MenuImageAssets.buttonRed : MenuImageAssets.buttonGreen;

            // The loop is bounded by RuneContents.Length but indexes RuneBGs, so both arrays need
            // the same length.
            for (int i = targetRuneWord.runeIDs.Count; i < RuneContents.Length; i++)
            {
                RuneBGs[i].transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns whether the number of picked slots equals the rune count; if it does, the button
        /// is enabled and wired to the parent's compare view, otherwise it is disabled and the hint
        /// shows how many are still missing, e.g. 3 runes with 1 picked shows 2.
        /// </summary>
        public bool CheckRuneWordSelectionReady(int selectionCount, bool isAnySelectionOccupied)
        {  
            //Checks if our Rune Word is ready to Swap/Equip
            if(MyRuneWord == null)
            {
                Debug.LogError("No rune set inited yet!");
                return false;
            }

            if (selectionCount == MyRuneWord.runeIDs.Count)
            {
                EquipRuneWordHint.text = string.Empty;
                EquipSwapButton.interactable = true;
                EquipSwapButton.onClick.RemoveAllListeners();
                EquipSwapButton.onClick.AddListener(() => {
                    _ParentView.ShowRuneWordCompare(MyRuneWord);
                });

                return true;
            }

                EquipRuneWordHint.text = string.Format(LOC.TXT("__SELECTRUNESLOTS"), MyRuneWord.runeIDs.Count - selectionCount);
                EquipSwapButton.image.sprite = MenuImageAssets.buttonGreen;

                EquipSwapButton.interactable = false;

                return false;
        }

        /// <summary>
        /// Runs on clicks on the tavern view. StartCoroutine can't run on an inactive object, so
        /// clicks while the panel is hidden are ignored.
        /// </summary>
        public void ClickTavernView()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            StartCoroutine(DetectOutsidePointerClick());
        }

        public void OnPointerClick(PointerEventData data)
        {
            //When Clicking Info Panel, reset coroutine
            _IsClickingInfo = true;
        }

        public void DisableOutsidePointerClick()
        {
            _IsClickingInfo = true;
        }

        /// <summary>
        /// Waiting until the end of the frame lets this panel's own OnPointerClick for the same
        /// click run before the flag is read, whichever handler is called first; the flag is
        /// cleared so it covers only one click.
        /// </summary>
        private IEnumerator DetectOutsidePointerClick()
        {
            //Coroutine that checks if we are clicking outside of detailed info panel
            yield return new WaitForEndOfFrame();

            if (_IsClickingInfo)
            {
                _IsClickingInfo = false;
            }
            else
            {
                QuitView();
            }
        }

        public void QuitView()
        {
            gameObject.SetActive(false);

            if(_ParentView != null)
            {
                _ParentView.EnterQuitRuneWordSlotSelection(false, false);
            }

            if(MyRuneWordItem != null)
            {
                MyRuneWordItem.ToggleSelected(false);
            }
        }

        /// <summary>
        /// Moves rows to the top in the fixed attribute order 7, 8, 1, 2, 3, 4, 5, 6, skipping
        /// absent IDs; other rows follow in their existing order. Example: rows for IDs 2, 7 and 5
        /// end up ordered 7, 2, 5.
        /// </summary>
        private void SortDetailedRuneAttrs()
        {
            int siblingIndex = 0;

            if (_DetailedRuneWordStats.ContainsKey(7))
            {
                _DetailedRuneWordStats[7].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (_DetailedRuneWordStats.ContainsKey(8))
            {
                _DetailedRuneWordStats[8].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (_DetailedRuneWordStats.ContainsKey(1))
            {
                _DetailedRuneWordStats[1].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (_DetailedRuneWordStats.ContainsKey(2))
            {
                _DetailedRuneWordStats[2].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (_DetailedRuneWordStats.ContainsKey(3))
            {
                _DetailedRuneWordStats[3].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (_DetailedRuneWordStats.ContainsKey(4))
            {
                _DetailedRuneWordStats[4].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (_DetailedRuneWordStats.ContainsKey(5))
            {
                _DetailedRuneWordStats[5].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (_DetailedRuneWordStats.ContainsKey(6))
            {
                _DetailedRuneWordStats[6].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }
        }
    }
}
