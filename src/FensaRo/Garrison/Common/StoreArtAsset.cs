using System;
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// The product pictures of one store category (six slots, as the deal kinds).
    /// </summary>
    [Serializable]
    public class StoreArtAsset
    {
        public StoreCategories category;
        public Sprite[] productSprites = new Sprite[6];
    }
}
