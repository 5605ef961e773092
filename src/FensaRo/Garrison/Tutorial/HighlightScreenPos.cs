/*
 * An animator-state tutorial action whose enter and exit callbacks both have empty bodies, so
 * entering or leaving its state changes nothing.
 */
using FensaRo.Garrison.Combat;
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    public class HighlightScreenPos : TutorialHighlightAction
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }
    }
}
