/*
 * Fills one reward slot from an item id and quantity, showing either a currency icon with its
 * amount or a rune body and symbol. The item manager classifies the item, and the store or rune
 * managers then supply the currency type or rarity that picks the art. GrayOutUI dims the slot
 * afterwards for collected rewards.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.World
{
    public class SingleQuestReward : MonoBehaviour
    {
        [Header("Currency UI")] 
        public GameObject GroupCurrency;
        public Image QuestRewardCurrencyIcon;
        public Text QuestRewardCurrencyAmount;

        [Header("Runes UI")] 
        public GameObject GroupRunes;
        public Image QuestRewardRuneBody;
        public Image QuestRewardRuneSymbol;

        [Header("Art Assets")]
        public CurrencyImageObject CurrencyImageAssets;
        public RuneImageObject RuneAssets;
        public Material UIGrayscale;
        public Color DisabledTextColor;

        public void InitReward(int itemID, int quantity)
        {
            ItemInfo itemInfo = GarrisonSingleton<ItemManager>.Instance.GetItemById(itemID);

            // Only CURRENCY and RUNE items change the display; any other type leaves the groups
            // and images as they were.
            if (itemInfo.itemType == ItemType.CURRENCY)
            {
                this.GroupCurrency.SetActive(true);
                this.GroupRunes.SetActive(false);

                CurrencyType currencyType = GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(itemID);

                this.QuestRewardCurrencyIcon.sprite = this.CurrencyImageAssets.GetCurrencySpriteFromType(currencyType);
                this.QuestRewardCurrencyAmount.text = quantity.ToString();
                // The amount text is tinted to match the currency type.
                this.QuestRewardCurrencyAmount.color = this.CurrencyImageAssets.GetCurrencyColorFromType(currencyType);
            }
            else if (itemInfo.itemType == ItemType.RUNE)
            {
                this.GroupCurrency.SetActive(false);
                this.GroupRunes.SetActive(true);

                // The amount text is written in both branches. Here it is reset to white, which
                // undoes any earlier currency tint or disabled color.
                this.QuestRewardCurrencyAmount.text = quantity.ToString();
                this.QuestRewardCurrencyAmount.color = Color.white;
                RuneUpgradeInfo runeInfo = GarrisonSingleton<RunesManager>.Instance.GetRuneInfoByItemId(itemID);
                // Rarity is cast to int to pick both the body and the symbol sprites.
                this.QuestRewardRuneBody.sprite = this.RuneAssets.GetRuneBodyImgFromRarity((int)runeInfo.rarity);
                this.QuestRewardRuneSymbol.sprite = this.RuneAssets.GetRawRuneSymbolFromRarity((int)runeInfo.rarity);
            }
        }

        public void GrayOutUI()
        {
            // The grayscale material is applied to all three images, whichever group is visible,
            // and nothing here restores the original materials or text color.
            this.QuestRewardRuneSymbol.material = this.UIGrayscale;
            this.QuestRewardRuneBody.material = this.UIGrayscale;
            this.QuestRewardCurrencyIcon.material = this.UIGrayscale;
            this.QuestRewardCurrencyAmount.color = this.DisabledTextColor;
        }
    }
}
