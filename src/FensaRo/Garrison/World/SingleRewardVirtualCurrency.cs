/*
 * Shows a currency amount as "x" plus the raw number, with an icon chosen from the currency type
 * that matches the item id.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.World
{
    public class SingleRewardVirtualCurrency : MonoBehaviour
    {

        [Header("UI Fields")]
        public Text QuantityText;
        public Image CurrencyImage;

        [Header("Art Assets")]
        public CurrencyImageObject CurrencyImageAssets;

        public void Init(ItemData data)
            {
            // The amount is not formatted, e.g. 1500 shows as "x1500", unlike the "N0" format used
            // in SingleRewardCard.
            QuantityText.text = "x" + data.quantity.ToString();
            CurrencyType currType = GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(data.info.element.itemid);

            CurrencyImage.sprite = CurrencyImageAssets.GetStoreArtAssetFromCurrencyType(currType);
        }
    }
}
