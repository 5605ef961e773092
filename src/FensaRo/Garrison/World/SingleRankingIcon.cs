/*
 * Draws one rank icon and its star row: SetStars gives the first complete stars the complete
 * sprite, the rest up to total the incomplete sprite, and deactivates stars past total.
 */
using UnityEngine;
using UnityEngine.UI;

using FensaRo.Garrison;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.World
{
    public class SingleRankingIcon : MonoBehaviour
    {
        [Header("UI Elements")]
		public Image[] RankStars;
        public Image RankIcon;
        public RankImageObject RankImageAssets;
		public Material UIGrayScale;

		public void SetStars(int total, int complete)
		{
			for (int i = 0; i < RankStars.Length; i++)
			{
				if (i < total)
				{
					RankStars[i].sprite = (i < complete) ? RankImageAssets.RankStarComplete : RankImageAssets.RankStarIncomplete;

				}

				else
				{
					// Nothing in this component reactivates a star, so a star hidden here stays
					// hidden on later calls with a larger total.
					RankStars[i].gameObject.SetActive(false);
				}
			}
		}

        public void ToggleHighlight(bool isHighlighted)
        {
            // A null material returns the icon to its default UI material, removing the grayscale
            // look.
            RankIcon.material = isHighlighted ? null : UIGrayScale;
        }

	}
}
