using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Rank art: one icon per rank level, the rank stars and the leaderboard row backgrounds.
    /// </summary>
    public class RankImageObject : ScriptableObject
    {
        public Sprite[] RankSprites = new Sprite[0];
        public Sprite RankStarComplete;
        public Sprite RankStarIncomplete;
        public Sprite FirstRankBGSprite;
        public Sprite SecondRankBGSprite;
        public Sprite ThirdRankBGSprite;
        public Sprite GeneralRankBGSprite;

        public Sprite GetRankSpriteFromLevel(RankLevel level)
        {
            int index = (int)level;
            return index >= 0 && index < RankSprites.Length ? RankSprites[index] : null;
        }
    }
}
