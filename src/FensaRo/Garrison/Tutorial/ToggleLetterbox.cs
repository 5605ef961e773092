/*
 * Shows or hides the tutorial letterbox with localized top and bottom titles when the state is
 * entered. On exit, if FadeOutOnExit is set, it repeats the call with fading in turned off. The
 * exit handler reuses the UI manager cached on entry, so entry must run first.
 */
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleLetterbox : TutorialAction
    {
        public bool IsDisplaying;
        public bool IsFadingIn;
        public bool FadeOutOnExit = true;
        public string TopTitleText;
        public string BottomTitleText;
        public bool ShowBottomBar = true;

        private TutorialUIManager _TutorialUIManager;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            _TutorialUIManager = animator.GetComponentInChildren<TutorialUIManager>(true);
            // Both title strings go through LOC.TXT before being passed on.
            _TutorialUIManager.ToggleLetterboxDisplay(IsDisplaying, IsFadingIn, Manager.LOC.TXT(TopTitleText), Manager.LOC.TXT(BottomTitleText), ShowBottomBar);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (FadeOutOnExit)
            {
                _TutorialUIManager.ToggleLetterboxDisplay(IsDisplaying, false, Manager.LOC.TXT(TopTitleText), Manager.LOC.TXT(BottomTitleText), ShowBottomBar);
            }
        }
    }
}
