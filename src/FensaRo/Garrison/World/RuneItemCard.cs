/*
 * Displays one rune card, either for an identified rune or for a stack of raw runes of one rarity,
 * and tracks whether the card is highlighted. Each InitCard overload resets the other mode's
 * fields, so a null MyRuneItem marks a raw card.
 */
using FensaRo.Garrison.Common;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class RuneItemCard : MonoBehaviour
    {
        #region UI Elements
        [Header("UI Elements")]
        public Image RuneSymbolImage;
        public Image RuneBodyImage;
        public Button RuneCardButton;
        public Image SelectedHighlight;
        public Text NewRuneText;
        public Image RuneLevelImage;
        public Text RuneQuantity;

        /// <summary>
        /// Raw card data; both fields are 0 on an identified rune card.
        /// </summary>
        [HideInInspector] public int MyRawRuneRarity = 0;
        [HideInInspector] public int MyRawRuneCount = 0;
        [HideInInspector] public RuneItem MyRuneItem = null;
        public bool IsSelected { get; private set; }
        #endregion

        #region public methods
        /// <summary>
        /// With isUpgraded, the level image shows one level above the rune's own, so a level 2 rune
        /// is drawn with the level 3 image.
        /// </summary>
        public void InitCard(RuneItem runeItem, RuneImageObject runeAssets, bool isUpgraded = false)
        {
            MyRuneItem = runeItem;
            MyRawRuneRarity = 0;
            MyRawRuneCount = 0;
            RuneSymbolImage.sprite = runeAssets.GetRuneSymbolFromRuneId(runeItem.rune.RuneID);
            RuneBodyImage.sprite = runeAssets.GetRuneBodyImgFromRarity(runeItem.rune.Rarity);

            if(RuneLevelImage != null)
            {
                RuneLevelImage.gameObject.SetActive(true);
                var level = isUpgraded ? runeItem.rune.Level + 1 : runeItem.rune.Level;
                RuneLevelImage.sprite = runeAssets.GetRuneLevelImgFromLevel(level);
            }

            // The new label follows the rune's isNew flag, which OnClickRune in RuneForgeUI
            // clears.
            NewRuneText?.gameObject.SetActive(runeItem.isNew);

            if(RuneQuantity != null)
            {
                RuneQuantity.text = string.Empty;
            }
        }

        /// <summary>
        /// Raw cards have no level image and never show the new label. The count shows only when
        /// positive: 3 gives x3, while 0 or less gives empty text.
        /// </summary>
        public void InitCard(int rarity, int amount, RuneImageObject runeAssets)
        {
            MyRawRuneRarity = rarity;
            MyRawRuneCount = amount;
            MyRuneItem = null;
            RuneSymbolImage.sprite = runeAssets.GetRawRuneSymbolFromRarity(rarity);
            RuneBodyImage.sprite = runeAssets.GetRuneBodyImgFromRarity(rarity);

            RuneLevelImage?.gameObject.SetActive(false);

            NewRuneText?.gameObject.SetActive(false);

            if(RuneQuantity != null)
            {
                if(amount > 0)
                {
                    RuneQuantity.text = "x" + amount;
                }
                else
                {
                    RuneQuantity.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// IsSelected mirrors the highlight, so callers can read the selection without checking the
        /// image.
        /// </summary>
        public void ToggleHighlight(bool enable)
        {
            SelectedHighlight.gameObject.SetActive(enable);
            IsSelected = enable;
        }
        #endregion
    }
}
