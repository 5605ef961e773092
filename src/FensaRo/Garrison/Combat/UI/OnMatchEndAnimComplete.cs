/*
 * An Animator state behaviour overriding OnStateExit, which Unity calls when leaving its state.
 */
using UnityEngine;

namespace FensaRo.Garrison.Combat.UI
{
    public class OnMatchEndAnimComplete : StateMachineBehaviour
    {
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
