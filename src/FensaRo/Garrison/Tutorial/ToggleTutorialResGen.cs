/*
 * Switches offline resource generation on or off. With no offline engine, entering the state
 * changes nothing.
 */
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleTutorialResGen : TutorialAction
    {
        public bool IsGenerating = false;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (NetworkManager.Instance.offlineEngine != null)
            {
                NetworkManager.Instance.offlineEngine.StartGeneratingResource = IsGenerating;
            }
        }
    }
}
