/*
 * Shows or hides the tutorial text panel found under the animator. It passes the localized main
 * text, the localized next-stage trigger text, the font size and the mirror flag. The UI manager
 * is looked up again on every entry.
 */
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleTutorialText : TutorialAction
    {
        public bool IsDisplaying = true;
        public string TutorialText;
        public string TutorialNextStageTriggerText;
        /// <summary>
        /// A value of -1 is passed to the UI manager unchanged.
        /// </summary>
        public int fontSize = -1;

        public Utils.MySqlSerialization.ItemIDRef CommanderTroopType;
        public bool IsMirrored;

        private TutorialUIManager _TutorialUIManager;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            _TutorialUIManager = animator.GetComponentInChildren<TutorialUIManager>(true);
            _TutorialUIManager.ToggleTutorialDisplay(IsDisplaying, Manager.LOC.TXT(TutorialText), Manager.LOC.TXT(TutorialNextStageTriggerText), fontSize, IsMirrored);
        }
    }
}
