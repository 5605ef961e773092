/*
 * On state entry, turns on the tutorial manager's mission reminders; this class has no path that
 * turns them off.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;

namespace FensaRo.Garrison.Tutorial
{
    public class StartReminders : TutorialAction
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            CombatManager.Instance.TutorialManager.ShowMissionReminders = true;
        }
    }
}
