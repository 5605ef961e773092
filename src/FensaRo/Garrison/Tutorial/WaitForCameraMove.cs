/*
 * Tutorial step that waits until the player has moved the world camera far enough. OnStateEnter
 * records the camera position. Each update adds the distance moved since the previous frame and
 * fires the continue trigger once the running total exceeds MOVE_TRIGGER_THRESHOLD.
 */
using UnityEngine;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Tutorial;

namespace FensaRo.Garrison.Tutorial
{
    public class WaitForCameraMove : TutorialAction
    {
        #region Private Fields

        /// <summary>
        /// This is path length, not net displacement. Moving 5 units away and 5 back totals 10,
        /// which passes the threshold of 8.
        /// </summary>
        private float      _CameraMoveDistance;
        private Vector3    _PrevFrameCameraPos;

        #endregion

        #region Const Variables
        private const float MOVE_TRIGGER_THRESHOLD = 8f;
        #endregion

        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            this._PrevFrameCameraPos = CameraController.Instance._Camera.transform.position;
        }
        #endregion

        #region Update Tutorial Logic

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The distance is added before the previous position is updated. Swapping these two
            // lines would add zero every frame.
            this._CameraMoveDistance += Vector3.Distance(CameraController.Instance._Camera.transform.position, this._PrevFrameCameraPos);
            this._PrevFrameCameraPos = CameraController.Instance._Camera.transform.position;
            Debug.Log("Camera moves " + this._CameraMoveDistance);
            if (this._CameraMoveDistance > MOVE_TRIGGER_THRESHOLD)
            {
                animator.SetTrigger(this.ContinueTriggerName);
            }
        }
        #endregion
    }
}
