/*
 * Shows or hides one troop card, the child at TroopCardIndex under the named parent. Nothing
 * happens if no active object has that name.
 */
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleTroopEnabled : TutorialAction
    {
        public bool IsEnabled;
        public string TroopCardParentName;
        public int TroopCardIndex;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            GameObject parentObject = GameObject.Find(TroopCardParentName);
            if (parentObject)
            {
                // TroopCardIndex must be below the parent's child count.
                parentObject.transform.GetChild(TroopCardIndex).gameObject.SetActive(IsEnabled);
            }
        }
    }
}
