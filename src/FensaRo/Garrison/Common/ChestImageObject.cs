using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Reward chest art by chest size: closed chest, its front, and the open front.
    /// </summary>
    public class ChestImageObject : ScriptableObject
    {
        public Sprite[] ClosedChests = new Sprite[3];
        public Sprite[] ClosedFronts = new Sprite[3];
        public Sprite[] OpenFronts = new Sprite[3];

        /// <summary>
        /// The whole closed chest, or only its front when closed is false.
        /// </summary>
        public Sprite GetChestSpriteFromSize(RewardChestSize size, bool closed)
        {
            return At(closed ? ClosedChests : ClosedFronts, size);
        }

        public Sprite GetOpenFrontChestSpriteFromSize(RewardChestSize size)
        {
            return At(OpenFronts, size);
        }

        private static Sprite At(Sprite[] sprites, RewardChestSize size)
        {
            int index = (int)size;
            return index < sprites.Length ? sprites[index] : null;
        }
    }
}
