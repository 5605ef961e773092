/*
 * One reward card that shows a troop thumbnail, a currency icon with its amount, or a rune by
 * rarity. Every Init method first calls InitBase to hide the three visuals, then turns on the one
 * it fills, so reusing a card for another item type leaves no old visual showing. InitCard builds
 * the data from an item id and sends it to the matching Init method.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Data.Runes;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.World
{
    public class SingleRewardCard : MonoBehaviour
    {
        [Header("UI Fields")]
        public RawImage CardImage;
        public Image RuneBG;
        public Image RuneImage;
        public Image CurrencyImage;
        public Text QuantityText;

        [Header("Art Assets")]
        public RuneImageObject RuneSpriteAssets;
        public CurrencyImageObject CurrencyImageAssets;

        /// <summary>
        /// Hides only the three container visuals. RuneImage and QuantityText are not reset, so
        /// they keep any earlier text or sprite.
        /// </summary>
        private void InitBase()
        {
            CardImage.gameObject.SetActive(false);
            RuneBG.gameObject.SetActive(false);
            CurrencyImage.gameObject.SetActive(false);
        }

        public void InitCard(int itemID, int quantity)
        {
            // Item types other than currency, troop or rune fall to the default case and leave the
            // card unchanged.
            ItemInfo _info = GarrisonSingleton<ItemManager>.Instance.GetItemById(itemID);

            ItemData data = new ItemData
            {
                info = _info,
                quantity = quantity
            };

            switch(data.info.itemType)
            {
                case ItemType.CURRENCY:
                    {
                        // ONLY SET X amount quantity here for this object!
                        CurrencyType currType = GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(data.info.element.itemid);
                        InitCurrencyCard(data);
                        break;
                    }
                case ItemType.TROOP:
                    {
                        InitTroopCard(data);
                        break;
                    }
                case ItemType.RUNE:
                    {                        
                        // The rarity comes from the rune upgrade info for this item id, not from
                        // the item data.
                        RuneUpgradeInfo info = GarrisonSingleton<RunesManager>.Instance.GetRuneInfoByItemId(itemID);
                        RawruneData rawRuneData = new RawruneData();
                        rawRuneData.info = _info;
                        rawRuneData.quantity = quantity;
                        rawRuneData.rarity = (int)info.rarity;
                        InitRuneCard(rawRuneData);
                        break;
                    }
                default:

                    break;
            }
        }

        public void InitTroopCard(ItemData data)
        {
            InitBase();
            CardImage.gameObject.SetActive(true);
            // The troop is looked up at level 1, and its troopType name becomes the thumbnail key.
            // This lookup runs before the item-type check below.
            ItemIDRef troopIDREF = GarrisonSingleton<TroopsManager>.Instance.GetTroopByItemIdAndLevel(data.info.element.itemid, 1).troopType;

            if (data.info.itemType == ItemType.TROOP)
            {
                // The asset name capitalises only the first letter of the type name, e.g. a type
                // named ARCHER loads "t_Thumbnails_Archer". The texture is set only when the
                // loader reports success.
                UnitySingleton<AssetsMgr>.Instance.LoadAsset<Texture>("t_Thumbnails_" + troopIDREF.ToString().Substring(0, 1).ToUpper() + troopIDREF.ToString().Substring(1).ToLower(), delegate (Object obj, bool result)
                {
                    if (result)
                    {
                        CardImage.texture = obj as Texture;
                    }
                }, this);
            }
        }
        public void InitCurrencyCard(ItemData data)
        {
            InitBase();
            CurrencyImage.gameObject.SetActive(true);
            // ONLY SET X amount quantity here for this object!
            CurrencyType currType = GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(data.info.element.itemid);

            // "N0" adds the current culture's group separators and no decimals, e.g. 1500 becomes
            // "1,500" under en-US.
            QuantityText.text = data.quantity.ToString("N0");
            QuantityText.color = CurrencyImageAssets.GetCurrencyColorFromType(currType);
            CurrencyImage.sprite = CurrencyImageAssets.GetStoreArtAssetFromCurrencyType(currType);
        }

        public void InitRuneCard(RawruneData rawRuneData)
        {
            InitBase();
            RuneBG.gameObject.SetActive(true);

            // Without rune assets, the card shows RuneBG with no updated sprite or text.
            if (RuneSpriteAssets == null)
            {
                return;
            }

            if (rawRuneData.info.itemType == ItemType.RUNE)
            {
                RuneImage.sprite = RuneSpriteAssets.GetRawRuneSymbolFromRarity((int)rawRuneData.rarity);
                RuneBG.sprite = RuneSpriteAssets.GetRuneBodyImgFromRarity((int)rawRuneData.rarity);
                QuantityText.text = "x" + rawRuneData.quantity.ToString();
                QuantityText.color = Color.white;
            }
        }

        /// <summary>
        /// Same result as the RawruneData overload, but the rarity and count come straight from the
        /// container and the item type is not checked.
        /// </summary>
        public void InitRuneCard(RawRunesContainer rawRunes)
        {
            InitBase();
            RuneBG.gameObject.SetActive(true);

            if (RuneSpriteAssets == null)
            {
                return;
            }
            RuneImage.sprite = RuneSpriteAssets.GetRawRuneSymbolFromRarity(rawRunes.Rarity);
            RuneBG.sprite = RuneSpriteAssets.GetRuneBodyImgFromRarity(rawRunes.Rarity);
            QuantityText.text = "x" + rawRunes.Count.ToString();
            QuantityText.color = Color.white;
        }
    }
}
