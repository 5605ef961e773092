/*
 * Tutorial step that fires the continue trigger once WaitTime seconds of frame time have built up
 * while in this state.
 */
using UnityEngine;
using FensaRo.Garrison.Tutorial;

namespace FensaRo.Garrison.Tutorial
{
    public class WaitForTime : TutorialAction {

        #region Public Fields
        public float    WaitTime;
        #endregion

        #region Private Fields
        private float _Timer;
        #endregion

        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
        }
        #endregion

        #region Update Tutorial Logic

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Time.deltaTime is scaled time, so a time scale of 0 halts the wait. The timer is
            // never reset here, so once reached, the trigger fires on every later update.
            this._Timer += Time.deltaTime;
            if (this._Timer >= this.WaitTime)
            {
                animator.SetTrigger(this.ContinueTriggerName);
            }
        }
        #endregion
    }
}
