using System;
using System.Collections.Generic;
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// The player avatars by avatar id.
    /// </summary>
    public class AvatarImageObject : ScriptableObject
    {
        [Serializable]
        public class AvatarArtAsset
        {
            public int id;
            public Sprite AvatarImage;
        }

        public List<AvatarArtAsset> imgList = new List<AvatarArtAsset>();

        /// <summary>
        /// The avatar's sprite, or the first avatar's when the id is unknown.
        /// </summary>
        public Sprite FindSpriteByID(int id)
        {
            AvatarArtAsset asset = imgList.Find(x => x.id == id);
            if (asset == null && imgList.Count > 0)
            {
                asset = imgList[0];
            }
            return asset == null ? null : asset.AvatarImage;
        }
    }
}
