using System;
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// The art of one troop, by item id.
    /// </summary>
    [Serializable]
    public class TroopArtAsset
    {
        public int id;
        public Texture squareThumbnail;
        public Sprite precombatThumbnail;
        public Sprite fullBodyImage;
    }
}
