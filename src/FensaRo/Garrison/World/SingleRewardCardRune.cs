/*
 * A standalone rune widget that sets the rune symbol and background from the rarity and shows the
 * count as "x" plus the number. Both methods do nothing when RuneSpriteAssets is not assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Data.Runes;

namespace FensaRo.Garrison.World
{
    public class SingleRewardCardRune : MonoBehaviour
    {
        [Header("UI Fields")]
        public Image RuneBG;
        public Image RuneImage;
        public Text RuneCount;

        [Header("Art Assets")]
        public RuneImageObject RuneSpriteAssets;

        public void Init(RawruneData rawRuneData)
        {
            if (RuneSpriteAssets == null)
            {
                return;
            }

            // Items that are not runes are ignored, and the widget keeps its previous content.
            if (rawRuneData.info.itemType == ItemType.RUNE)
            {
                RuneUpgradeInfo info = GarrisonSingleton<RunesManager>.Instance.GetRuneInfoByItemId(rawRuneData.info.element.itemid);

                RuneImage.sprite = RuneSpriteAssets.GetRawRuneSymbolFromRarity((int)rawRuneData.rarity);
                RuneCount.text = "x" + rawRuneData.quantity.ToString();

                RuneBG.sprite = RuneSpriteAssets.GetRuneBodyImgFromRarity((int)rawRuneData.rarity);
            }
        }

        /// <summary>
        /// Unlike Init, this overload does not check the item type, because the container carries
        /// only a rarity and a count.
        /// </summary>
        public void InitRune(RawRunesContainer rawRunes)
        {
            if (RuneSpriteAssets == null)
            {
                return;
            }

            RuneImage.sprite = RuneSpriteAssets.GetRawRuneSymbolFromRarity(rawRunes.Rarity);
            RuneCount.text = "x" + rawRunes.Count.ToString();

            RuneBG.sprite = RuneSpriteAssets.GetRuneBodyImgFromRarity(rawRunes.Rarity);
        }
    }
}
