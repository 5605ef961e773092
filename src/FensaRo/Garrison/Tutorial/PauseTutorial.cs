/*
 * On state entry, passes IsPausing to the game flow's Pause call.
 */
using UnityEngine;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Tutorial
{
    public class PauseTutorial : TutorialAction
    {
        public bool IsPausing;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            GameFlow.Instance.Pause(IsPausing);
        }
    }
}
