/*
 * On entering its state, writes TargetStage into the animator's "TutorialStage" integer; the
 * default value is -1.
 */
using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.World;


namespace FensaRo.Garrison.Tutorial
{
    public class ResetTutorialStage : TutorialAction
    {
        public int TargetStage = -1;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            animator.SetInteger("TutorialStage", TargetStage);
        }
	}
}
