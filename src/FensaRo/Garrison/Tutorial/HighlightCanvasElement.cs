/*
 * Shows or hides the tutorial highlight on state entry. When highlighting is on, it looks up the
 * named GameObject and passes it, with this action's pointer, hand, blocking and pulsing settings,
 * to the TutorialUIManager. Otherwise it turns the highlight off with fixed arguments.
 */
using UnityEngine;
using UnityEngine.UI;
using BehaviorDesigner.Runtime;
using FensaRo.Garrison.UI;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.UI;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class HighlightCanvasElement : TutorialHighlightAction
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            _TutorialUIManager = animator.GetComponentInChildren<TutorialUIManager>(true);

            if (IsHighlighting)
            {
                // GameObject.Find returns only active objects, so the target element must be
                // active when this state is entered.
                GameObject rectTransform = GameObject.Find(HighlightCanvasElementName);
                _TutorialUIManager.ToggleHighlightCanvasElement(true, IsInTutorialCanvas, rectTransform, IsHand, PointerIndex, IsBlocking, IsPulsing, false, -1);
            }
            else
            {
                _TutorialUIManager.ToggleHighlightCanvasElement(false, false, null, false, 0, true, true, false, -1);
            }
        }
    }
}
