/*
 * Tutorial step that, each time its animator state is entered, shifts the world camera by
 * CameraPosOffset from wherever it currently is.
 */
using UnityEngine;
using FensaRo.Garrison.Tutorial;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Tutorial
{
    public class ChangeWorldCameraPos : TutorialAction {

        #region Public Fields
        public Vector3 CameraPosOffset;
        #endregion


        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // The offset is additive, so re-entering the state moves the camera again by the same
            // amount.
            CameraController.Instance._Camera.transform.position += this.CameraPosOffset;
        }
        #endregion
    }
}
