/*
 * Shows a rank badge made of an image picked by rank level and up to five stars, of which some are
 * filled, spread evenly across the span of the stars' original layout. Start records each star's
 * original local position and the leftmost and rightmost x, then applies the current field values.
 * The public Rebuild stores new values and reapplies them. If it is called before Start has run,
 * it only stores them, and Start applies them later.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using System.Collections.Generic;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.World
{
    public class RankFrame : MonoBehaviour
    {
        [Header("UI Elements")]
        public Image Highlight;
        public RectTransform[] stars;
        public Image rankImage;
        public RankLevel RankLevel;
        public bool UseHighlight;

        public int TotalStars;
        public int CompletedStars;

        /// <summary>
        /// Original star positions, indexed like stars. This is null until Start, and the private
        /// Rebuild treats null as not ready.
        /// </summary>
        private List<Vector3> starPositionCache;
        private float leftMost;
        private float rightMost;

        void Start()
        {
            starPositionCache = new List<Vector3>();
            // Sentinel values, so the first star sets both bounds.
            leftMost = 99999f;
            rightMost = -99999f;
            for (var i = 0; i < stars.Length; i++)
            {
                starPositionCache.Add(stars[i].localPosition);
                leftMost = Mathf.Min(leftMost, stars[i].localPosition.x);
                rightMost = Mathf.Max(rightMost, stars[i].localPosition.x);
            }

            Rebuild();
        }


        public void Rebuild(RankLevel rankLevel, bool highlight, int totalStars, int completedStars)
        {

            RankLevel = rankLevel;
            UseHighlight = highlight;
            TotalStars = totalStars;
            CompletedStars = completedStars;
            Rebuild();

        }

        private void Rebuild()
        {
            if (starPositionCache == null)
                return;

            string res = "PlayerProgression_Bronze";
            switch (RankLevel)
            {
                case RankLevel.BRONZE:
                    res = "PlayerProgression_Bronze";
                    break;
                case RankLevel.SILVER:
                    res = "PlayerProgression_Silver";
                    break;
                case RankLevel.GOLD:
                    res = "PlayerProgression_Gold";
                    break;
                case RankLevel.PLATINUM:
                    res = "PlayerProgression_Plat";
                    break;
                case RankLevel.DIAMOND:
                    res = "PlayerProgression_Diamond";
                    break;
                case RankLevel.MASTER:
                    res = "PlayerProgression_Master";
                    break;
                case RankLevel.CHALLENGER:
                    res = "PlayerProgression_Challenger";
                    break;
            }

            // Loading is asynchronous, so the sprite may change after this method returns. On
            // failure the previous sprite stays and an error is logged.
            AssetsMgr.Instance.LoadAsset<Texture2D>(res, (t, result) =>
            {
                if (result)
                {
                    rankImage.sprite = UIUtils.Texture2DToSprite(t as Texture2D, rankImage.rectTransform.pivot, rankImage.pixelsPerUnit);
                }
                else
                    Debug.LogErrorFormat("failed to load resource: {0}", res);
            }, this);


            var maxStars = 5;

            // Both counts are clamped and written back: TotalStars to 1..5 and CompletedStars to
            // 1..TotalStars, so totals of 7 and 0 become 5 and 1.
            TotalStars = Mathf.Max(1, Mathf.Min(TotalStars, maxStars));
            CompletedStars = Mathf.Max(1, Mathf.Min(CompletedStars, TotalStars));

            // stars needs at least five entries, since all five are toggled here.
            for (var i = 0; i < maxStars; i++)
            {
                stars[i].gameObject.SetActive(TotalStars > i);
            }

            for (var i = 0; i < TotalStars; i++)
            {
                // A star's first child holds the Image that is enabled only for completed stars.
                stars[i].GetChild(0).GetComponent<Image>().enabled = CompletedStars > i;
            }

            if (TotalStars == 5)
            {
                //restore pos
                for (var i = 0; i < 5; i++)
                {
                    stars[i].localPosition = starPositionCache[i];
                }
            }
            else if (TotalStars == 1)
            {
                stars[0].localPosition = starPositionCache[0];
            }
            else
            {
                // Two to four stars are spaced evenly from leftMost to rightMost at the first
                // star's height and depth; e.g. bounds -100 and 100 with 3 stars give a step of
                // 100 and x = -100, 0, 100.
                var distance = rightMost - leftMost;
                var step = distance / (TotalStars - 1);

                for (var i = 0; i < TotalStars; i++)
                {
                    stars[i].localPosition = new Vector3(leftMost + step * i, starPositionCache[0].y, starPositionCache[0].z);
                }
            }

        }
    }
}
