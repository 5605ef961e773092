/*
 * Adds a second highlight on top of the single canvas highlight. The base enter handler runs first
 * and sets up the shared UI manager. Then the second element is looked up by name and highlighted
 * with its own pointer index, or the second highlight is cleared.
 */
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    public class HighlightTwoCanvasElements : HighlightCanvasElement
    {
        public string SecondHighlightCanvasElementName;
        public bool IsSecondInTutorialCanvas;
        /// <summary>
        /// The default of -1 is handed to the UI manager unchanged.
        /// </summary>
        public int SecondElementPointerIndex = -1;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);

            if (IsHighlighting)
            {
                // GameObject.Find returns only active objects, so an inactive or misnamed element
                // yields null here.
                var targetElement = GameObject.Find(SecondHighlightCanvasElementName);
                _TutorialUIManager.ToggleHighlightSecondCanvasElement(true, IsSecondInTutorialCanvas, targetElement, SecondElementPointerIndex);
            }
            else
            {
                _TutorialUIManager.ToggleHighlightSecondCanvasElement(false);
            }

        }
    }
}
