/*
 * Draws one rune item in the tavern: the body comes from its rarity, the symbol from its rune ID
 * and a star image from its level. An optional highlight layer starts hidden.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data.Runes;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class SingleTavernRune : MonoBehaviour
    {
        [HideInInspector] public RuneItem MyRuneItem;
        [HideInInspector] public RuneWord MyRuneWord;
        [HideInInspector] public bool IsEquipped = false;

        [Header("UI Fields")]
        public Image RuneHighlightLayer;
        public Image RuneBaseImage;
        public Image RuneImage;
        public Image RuneLevelStars;

        public void InitRuneView(RuneItem rune, RuneImageObject runeImageObject)
        {
            MyRuneItem = rune;

            RuneBaseImage.sprite = runeImageObject.GetRuneBodyImgFromRarity(rune.rune.Rarity);
            RuneImage.sprite = runeImageObject.GetRuneSymbolFromRuneId(rune.rune.RuneID);
            RuneLevelStars.sprite = runeImageObject.GetRuneLevelImgFromLevel(rune.rune.Level);

            ToggleHighlight(false);
        }

        /// <summary>
        /// Returns without effect when no highlight layer is referenced.
        /// </summary>
        public void ToggleHighlight(bool isHighlighted)
        {
            if (ReferenceEquals(RuneHighlightLayer, null))
                return;

            RuneHighlightLayer.gameObject.SetActive(isHighlighted);
        }
    }
}
