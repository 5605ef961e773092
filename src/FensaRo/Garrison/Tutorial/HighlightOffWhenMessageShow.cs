/*
 * Tutorial step that hides the tutorial pointers while a UIMessageView message is on screen and
 * brings back pointer PointerIndex once it is gone. OnStateEnter caches the TutorialUIManager,
 * which every update then uses.
 */
using UnityEngine;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Tutorial;

namespace FensaRo.Garrison.Tutorial
{
    public class HighlightOffWhenMessageShow : TutorialAction {

        #region Public Fields
        public int PointerIndex;
        protected TutorialUIManager _TutorialUIManager;
        #endregion

        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // Looked up without including inactive children, so a manager under a disabled
            // GameObject is not found here.
            this._TutorialUIManager = animator.GetComponentInChildren<TutorialUIManager>();
        }
        #endregion

        #region Update Tutorial Logic
        
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // Evaluated on every frame, so the pointer state keeps following the message view for
            // as long as this state runs.
            if (UIMessageView.Instance.IsOnScreen())
            {
                this._TutorialUIManager.ToggleAllPointers(false, false, false);
            }
            else
            {
                this._TutorialUIManager.ToggleAllPointers(false, true, false, this.PointerIndex);
            }
        }

        #endregion
    }
}
