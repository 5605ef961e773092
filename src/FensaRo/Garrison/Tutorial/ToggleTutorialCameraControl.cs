/*
 * Switches camera control on or off. Turning it on also resets input and enables the drag gesture
 * with a condition that always returns true.
 */
using UnityEngine;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleTutorialCameraControl : TutorialAction
    {
        public bool IsEnabled;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            CameraController.Instance.ControlEnabled = IsEnabled;
            if (IsEnabled)
            {
                CrossPlatformInput.Instance.ResetInput();
                CrossPlatformInput.Instance.EnableGesture(CrossPlatformInput.GestureType.Drag, true, () => { return true; });
            }
        }
    }
}
