/*
 * Entering the state does nothing. Each update sets the continue trigger once the world manager
 * reports the MATCHMAKING stage. When there is no world manager, it sets the trigger once the game
 * flow's overall stage is COMBAT.
 */
using UnityEngine;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Tutorial {
    public class WaitForEnterSkirmish : TutorialAction{

		#region implemented abstract members of TutorialAction

		public override void OnStateEnter (Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{

		}

		public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
            if( World.WorldManager.Instance != null ){
                if (World.WorldManager.Instance.CurrentGarrison == WorldStage.MATCHMAKING)
                {
                    // The trigger is set again on every update for as long as the condition holds.
                    animator.SetTrigger(ContinueTriggerName);
                }
            }
            else if( !(World.WorldManager.Instance != null) &&
                    GameFlow.Instance.CurrentStage == OverallStage.COMBAT)
            {
                animator.SetTrigger(ContinueTriggerName);
            }
		}

		#endregion


	}
}
