using System.Collections.Generic;
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Troop art: one entry per troop item id, the kill-notice frames (blue, red) and the card
    /// frames by troop role.
    /// </summary>
    public class TroopImageObject : ScriptableObject
    {
        public List<TroopArtAsset> imgList = new List<TroopArtAsset>();
        public Sprite[] KillFrameSprites = new Sprite[2];
        public Sprite[] RoleFrameSprites = new Sprite[0];

        /// <summary>
        /// The troop's art, or an empty entry when it has none.
        /// </summary>
        public TroopArtAsset GetTroopArtAssetFromItemId(int itemId)
        {
            TroopArtAsset asset = imgList.Find(x => x.id == itemId);
            return asset ?? new TroopArtAsset { id = itemId };
        }

        public Sprite GetTroopRoleFrameFromTroopItem(TroopItem troopItem)
        {
            int role = troopItem.troopInfoBase.element.role;
            return role >= 0 && role < RoleFrameSprites.Length ? RoleFrameSprites[role] : null;
        }
    }
}
