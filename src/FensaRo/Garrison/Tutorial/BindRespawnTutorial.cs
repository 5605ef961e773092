/*
 * Records the current tutorial stage in the animator's integer parameter "PrevStageBeforeDeath" on
 * state entry, so other states can read which stage was active; the update override does nothing.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Tutorial
{
    public class BindRespawnTutorial : TutorialAction
    {
        public int CurrentTutorialStage;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            animator.SetInteger("PrevStageBeforeDeath", CurrentTutorialStage);
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        { }
    }
}
