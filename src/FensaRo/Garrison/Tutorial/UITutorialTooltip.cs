using Facebook.Unity;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    /// <summary>
    /// A separate tooltip bubble tied to one overall tutorial stage. It removes its own object when
    /// finished.
    /// </summary>
    public class UITutorialTooltip : MonoBehaviour
    {
        public RectTransform TooltipGroup; // For positioning only, for both RectTransform
        public UnityEngine.UI.Text TooltipText; // The component that holds the text that is displaying the tooltip
        public int OverallTutorialStage;

        public void InitTutorialTooltip(Vector2 pivot, Vector2 pos, string tooltipContent, int overallStage)
        {
            TooltipGroup.pivot = pivot;
            // pos is where the chosen pivot lands, measured from the anchors.
            TooltipGroup.anchoredPosition = pos;
            TooltipText.text = tooltipContent;
            OverallTutorialStage = overallStage;
        }

        public void FinishThisTutorial()
        {
            Destroy(gameObject);
        }
    }
}
