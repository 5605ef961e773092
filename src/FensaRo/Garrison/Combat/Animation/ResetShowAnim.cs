/*
 * Sets the Animator's "state" integer back to 0 whenever the state carrying this behaviour is
 * entered.
 */
using UnityEngine;

namespace FensaRo.Garrison.Combat.Animation
{
    public class ResetShowAnim : StateMachineBehaviour
    {
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetInteger("state", 0);
        }
    }
}
