/*
 * Enables or disables the chosen input gesture, passing a condition that always returns true.
 */
using UnityEngine;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleTutorialGesture : TutorialAction
    {
        public CrossPlatformInput.GestureType TargetGesture;
        public bool IsEnabled;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            CrossPlatformInput.Instance.EnableGesture(TargetGesture, IsEnabled, () => { return true; });
        }
    }
}
