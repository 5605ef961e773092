/*
 * Activates or deactivates a named UI object when the state is entered. With ResetOnExit set, it
 * flips the object to the opposite state on exit. The object is cached on entry because
 * GameObject.Find cannot find it once it is inactive.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleUIVisibility : TutorialAction
    {
        public bool ShowUI = true;
        public string UIName;
        public bool ResetOnExit = false;

        private GameObject _TargetGO;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // An object that is already inactive is not found, and the action then does nothing on
            // entry or exit.
            _TargetGO = GameObject.Find(UIName);
            if (_TargetGO)
            {
                _TargetGO.SetActive(ShowUI);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (ResetOnExit && _TargetGO)
            {
                // Sets the opposite of ShowUI, not whatever state the object had before entry.
                _TargetGO.SetActive(!ShowUI);
            }
        }
    }
}
