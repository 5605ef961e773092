/*
 * Tutorial step that ends the tutorial once play leaves the boss and pre-combat stages. On every
 * update it checks WorldManager.Instance.CurrentGarrison. When that is neither BOSS nor PRECOMBAT,
 * or when no WorldManager exists, it fires the continue trigger, sets the animator's TutorialStage
 * integer to -1 and hides the tutorial display.
 */
using UnityEngine;
using FensaRo.Garrison.Tutorial;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;

namespace FensaRo.Garrison.Tutorial
{
    public class ExitTutorialWhenOutofColossus : TutorialAction {

        #region Private Fields
        private TutorialUIManager _TutorialUIManager;
        #endregion

        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
        }
        #endregion

        #region Update Tutorial Logic

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (WorldManager.Instance != null)
            {
                // The step stays here while the stage is BOSS or PRECOMBAT. Any other stage exits,
                // and this repeats on each update while the condition holds.
                if (WorldManager.Instance.CurrentGarrison != WorldStage.BOSS && WorldManager.Instance.CurrentGarrison != WorldStage.PRECOMBAT)
                {
                    animator.SetTrigger(this.ContinueTriggerName);
                    animator.SetInteger("TutorialStage", -1);
                    // The lookup includes inactive children, so the manager is found even if its
                    // GameObject is disabled.
                    this._TutorialUIManager = animator.GetComponentInChildren<TutorialUIManager>(true);
                    this._TutorialUIManager.ToggleTutorialDisplay(false);
                }
            }
            else
            {
                // A missing WorldManager is handled the same way as having left those stages.
                animator.SetTrigger(this.ContinueTriggerName);
                animator.SetInteger("TutorialStage", -1);
                this._TutorialUIManager = animator.GetComponentInChildren<TutorialUIManager>(true);
                this._TutorialUIManager.ToggleTutorialDisplay(false);
            }
        }
        #endregion
    }
}
