/*
 * On entering its state, records ProgressIndex through the tutorial manager of the active scene:
 * the world manager's in the WORLD stage, the combat manager's in COMBAT. Any other stage logs an
 * error and saves nothing.
 */
using UnityEngine;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.World;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat;

namespace FensaRo.Garrison.Tutorial
{

    public class SaveTutorialProgress : TutorialAction
    {
        public int ProgressIndex;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (GameFlow.Instance.CurrentStage == OverallStage.WORLD)
            {
                WorldManager.Instance.TutorialMgr.UpdateTutorialStatus(ProgressIndex);
            }
            else if (GameFlow.Instance.CurrentStage == OverallStage.COMBAT)
            {
                CombatManager.Instance.TutorialManager.UpdateTutorialStatus(ProgressIndex);
            }
            else
            {
                Debug.LogError("Wrong tutorial scene!");
            }
        }
	}
}
