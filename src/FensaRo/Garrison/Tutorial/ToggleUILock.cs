/*
 * An animator-state tutorial action that holds an isLocking flag. Its enter and exit callbacks
 * have empty bodies, so entering or leaving its state changes nothing.
 */
using UnityEngine;
using FensaRo.Garrison.Common;
using FensaRo.Garrison;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleUILock : TutorialAction
    {
        public bool isLocking = false;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
        }
    }
}
