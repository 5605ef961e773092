/*
 * On entering its state, shows or hides the tavern view's tutorial block view according to
 * IsEnabled.
 */
using UnityEngine;
using FensaRo.Garrison.World;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleTutorialBlockView : TutorialAction
    {
        public bool IsEnabled;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            WorldManager.Instance._UI._TavernView.ToggleBlockView(IsEnabled);
        }
	}
}
