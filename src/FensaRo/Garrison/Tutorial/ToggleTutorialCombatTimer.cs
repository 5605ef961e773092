/*
 * Starts or stops the combat timer countdown by copying IsRunning into the combat manager's flag.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleTutorialCombatTimer : TutorialAction
    {
        public bool IsRunning = false;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            CombatManager.Instance.TimerStartCountingDown = IsRunning;
        }
    }
}
