/*
 * Fills a before/after comparison for replacing a rune: the left side shows either a single rune
 * (name, rarity body, symbol, level stars, stat rows) or a rune word (name, one icon per filled
 * slot, stat rows), and the right side shows the incoming rune. InitRuneSprites must be called
 * first, since every sprite comes from RuneAssets. Confirm hides the panel and runs confirmAction;
 * the back button hides it and runs the cancel action stored by InitRuneCompare.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data.Runes;
using FensaRo.Garrison.Manager;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class RuneCompare : MonoBehaviour
    {
        [Header("UI fields")]
        public Text BeforeRuneName;
        public GameObject BeforeRuneGO;
        public Image BeforeRuneBaseImage;
        public Image BeforeRuneImage;
        public Image[] BeforeRuneStars = new Image[5];

        public GameObject BeforeRuneWordGO;
        public Image[] BeforeRuneWordBG;
        public Image[] BeforeRuneWordContent;

        public Transform BeforeRuneStatParent;

        public Text AfterRuneName;
        public Image AfterRuneBaseImage;
        public Image AfterRuneImage;
        public Image[] AfterRuneStars = new Image[5];

        public Transform AfterRuneStatParent;

        public Button ConfirmButton;
        public Button BackButton;
        
        [Header("Art Assets")]
        private RuneImageObject RuneAssets;

        [Header("UI Prefabs")]
        public GameObject SingleRuneInfo;

        UnityAction _onCancelButtonAction;

        private Dictionary<int, SingleRuneStat> _BeforeDetailedRuneStats = new Dictionary<int, SingleRuneStat>();
        private Dictionary<int, SingleRuneStat> _AfterDetailedRuneStats = new Dictionary<int, SingleRuneStat>();

        public void InitRuneSprites(RuneImageObject runeImageObject)
        {
            RuneAssets = runeImageObject;
        }

        public void InitRuneCompare(RuneItem beforeRune, global::FensaRo.Garrison.Data.Runes.RuneWord beforeRuneWord, RuneItem afterRune, UnityAction confirmAction, UnityAction cancelAction, string troopName)
        {
            // Rows from a previous comparison are removed from both maps and destroyed; Destroy
            // takes effect at the end of the frame.
            _BeforeDetailedRuneStats.Clear();
            _AfterDetailedRuneStats.Clear();
            //Clear
            foreach (Transform child in BeforeRuneStatParent)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in AfterRuneStatParent)
            {
                Destroy(child.gameObject);
            }

            AfterRuneName.text = LOC.TXT(afterRune.itemInfo.element.name);

            //Setup Rune Before
            if (beforeRune != null && beforeRuneWord == null)
            {
                //Single Rune

                BeforeRuneGO.gameObject.SetActive(true);
                BeforeRuneWordGO.gameObject.SetActive(false);

                BeforeRuneName.text = LOC.TXT(beforeRune.itemInfo.element.name);

                BeforeRuneBaseImage.sprite = RuneAssets.GetRuneBodyImgFromRarity(beforeRune.rune.Rarity);
                BeforeRuneImage.sprite = RuneAssets.GetRuneSymbolFromRuneId(beforeRune.rune.RuneID);

                // Stars below the rune's Level are active; e.g. Level 3 lights stars 0 to 2 and
                // leaves 3 and 4 inactive.
                for (int i = 0; i < BeforeRuneStars.Length; i++)
                {
                    if (i < beforeRune.rune.Level)
                    {
                        BeforeRuneStars[i].sprite = RuneAssets.RarityStarActive;
                    }
                    else
                    {
                        BeforeRuneStars[i].sprite = RuneAssets.RarityStarInactive;
                    }
                }


                foreach (RuneAttribute attr in beforeRune.rune.GetAttributes())
                {
                    // Attributes whose combined ID is above 10 get no row. The map is keyed by the
                    // raw AttrID, which is what the sort looks up, and Add throws on a repeated
                    // AttrID.
                    int realAttrID = RunesManager.Instance.GetCombinedAttrID(attr.AttrID);
                    if (realAttrID > 10)
                    {
                        continue;
                    }

                    GameObject go = Instantiate(SingleRuneInfo);
                    SingleRuneStat singleStat = go.GetComponent<SingleRuneStat>();

                    if (singleStat)
                    {
                        singleStat.InitRuneStat(attr);
                        singleStat.transform.SetParent(BeforeRuneStatParent, false);

                        _BeforeDetailedRuneStats.Add(attr.AttrID, singleStat);
                    }
                }

                SortDetailedRuneAttrs(_BeforeDetailedRuneStats);
            }
            else
            {
                //Rune WOrd
                RuneWordInfo overwriteInfo = RunesManager.Instance.GetRuneWordInfoByID(beforeRuneWord.RuneWordID);
                
                if(overwriteInfo != null)
                {
                    BeforeRuneName.text = LOC.TXT(overwriteInfo.runeWord.wordname);
                }

                BeforeRuneGO.gameObject.SetActive(false);
                BeforeRuneWordGO.gameObject.SetActive(true);

                int runeWordSlotCounter = 0;
                // Each slot entry holds the rune ID at index 0 and the slotted rune's unique ID at
                // index 1, which is looked up in the inventory for its rarity. Slots are filled in
                // the map's enumeration order, so BeforeRuneWordBG needs at least as many entries
                // as the map.
                foreach (KeyValuePair<int,long[]> slotMap in beforeRuneWord.SlotRuneMap)
                {
                    BeforeRuneWordBG[runeWordSlotCounter].transform.parent.gameObject.SetActive(true);

                    int rarity = InventoryManager.Instance.GetRuneByUniqueId(slotMap.Value[1]).rune.Rarity;
                    BeforeRuneWordBG[runeWordSlotCounter].sprite = RuneAssets.GetRuneBodyImgFromRarity(rarity);

                    BeforeRuneWordContent[runeWordSlotCounter].sprite = RuneAssets.GetRuneSymbolFromRuneId((int)slotMap.Value[0]);

                    runeWordSlotCounter++;
                }

                // Hides the slot frames after the filled ones.
                for (int i = runeWordSlotCounter; i < BeforeRuneWordBG.Length; i++)
                {
                    BeforeRuneWordBG[i].transform.parent.gameObject.SetActive(false);
                }



                foreach (RuneAttribute attr in beforeRuneWord.GetAttributes())
                {
                    int realAttrID = RunesManager.Instance.GetCombinedAttrID(attr.AttrID);
                    if (realAttrID > 10)
                    {
                        continue;
                    }

                    GameObject go = Instantiate(SingleRuneInfo);
                    SingleRuneStat singleStat = go.GetComponent<SingleRuneStat>();

                    if (singleStat)
                    {
                        singleStat.InitRuneStat(attr);
                        singleStat.transform.SetParent(BeforeRuneStatParent, false);

                        _BeforeDetailedRuneStats.Add(attr.AttrID, singleStat);
                    }
                }
                SortDetailedRuneAttrs(_BeforeDetailedRuneStats);
            }

            //Setup Rune After
            AfterRuneBaseImage.sprite = RuneAssets.GetRuneBodyImgFromRarity(afterRune.rune.Rarity);
            AfterRuneImage.sprite = RuneAssets.GetRuneSymbolFromRuneId(afterRune.rune.RuneID);

            for (int i = 0; i < AfterRuneStars.Length; i++)
            {
                if (i < afterRune.rune.Level)
                {
                    AfterRuneStars[i].sprite = RuneAssets.RarityStarActive;
                }
                else
                {
                    AfterRuneStars[i].sprite = RuneAssets.RarityStarInactive;
                }
            }


            // Same filter as the left side: only attributes whose combined ID is 10 or less get a
            // row.
            foreach (RuneAttribute attr in afterRune.rune.GetAttributes())
            {
                int realAttrID = RunesManager.Instance.GetCombinedAttrID(attr.AttrID);
                if (realAttrID > 10)
                {
                    continue;
                }

                GameObject go = Instantiate(SingleRuneInfo);
                SingleRuneStat singleStat = go.GetComponent<SingleRuneStat>();

                if (singleStat)
                {
                    singleStat.InitRuneStat(attr);
                    singleStat.transform.SetParent(AfterRuneStatParent, false);

                    _AfterDetailedRuneStats.Add(attr.AttrID, singleStat);
                }
            }

            SortDetailedRuneAttrs(_AfterDetailedRuneStats);


            // Listeners are replaced so a reused panel runs only the latest confirmAction.
            ConfirmButton.onClick.RemoveAllListeners();

            ConfirmButton.onClick.AddListener(() =>
            {
                gameObject.SetActive(false);
                confirmAction();
            });

            // OnBackButtonClicked invokes this without a null check, so a cancel action must be
            // passed.
            _onCancelButtonAction = cancelAction;

            gameObject.SetActive(true);
        }

        public void OnBackButtonClicked()
        {
            gameObject.SetActive(false);
            _onCancelButtonAction();
        }

        /// <summary>
        /// Puts rows with IDs 7 and 8 first, then 1 to 6, skipping absent IDs; any other rows stay
        /// after them in their existing order.
        /// </summary>
        private void SortDetailedRuneAttrs(Dictionary<int, SingleRuneStat> runeStats)
        {
            int siblingIndex = 0;

            if (runeStats.ContainsKey(7))
            {
                runeStats[7].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (runeStats.ContainsKey(8))
            {
                runeStats[8].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (runeStats.ContainsKey(1))
            {
                runeStats[1].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (runeStats.ContainsKey(2))
            {
                runeStats[2].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (runeStats.ContainsKey(3))
            {
                runeStats[3].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (runeStats.ContainsKey(4))
            {
                runeStats[4].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (runeStats.ContainsKey(5))
            {
                runeStats[5].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }

            if (runeStats.ContainsKey(6))
            {
                runeStats[6].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }
        }
    }
}
