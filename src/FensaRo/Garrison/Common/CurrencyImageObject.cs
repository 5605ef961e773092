using System;
using System.Collections.Generic;
using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Currency art: per currency its icon, its store picture and its text colour, and per store
    /// category its product pictures.
    /// </summary>
    public class CurrencyImageObject : ScriptableObject
    {
        [Serializable]
        public class CurrencyArt
        {
            public CurrencyType type;
            public Sprite icon;
            public Sprite storeImage;
            public Color color = Color.white;
        }

        public List<CurrencyArt> currencies = new List<CurrencyArt>();
        public List<StoreArtAsset> storeCategories = new List<StoreArtAsset>();

        public Sprite GetCurrencySpriteFromType(CurrencyType type)
        {
            CurrencyArt art = currencies.Find(x => x.type == type);
            return art == null ? null : art.icon;
        }

        public Sprite GetStoreArtAssetFromCurrencyType(CurrencyType type)
        {
            CurrencyArt art = currencies.Find(x => x.type == type);
            return art == null ? null : art.storeImage;
        }

        public Color GetCurrencyColorFromType(CurrencyType type)
        {
            CurrencyArt art = currencies.Find(x => x.type == type);
            return art == null ? Color.white : art.color;
        }

        /// <summary>
        /// The category's pictures, or an entry without pictures when it has none.
        /// </summary>
        public StoreArtAsset GetStoreArtAssetFromStoreCategory(StoreCategories category)
        {
            StoreArtAsset asset = storeCategories.Find(x => x.category == category);
            return asset ?? new StoreArtAsset { category = category };
        }
    }
}
