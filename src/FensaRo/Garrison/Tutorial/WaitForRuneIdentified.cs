/*
 * On entering its state, fetches the rune list from the inventory manager; each update then sets
 * the continue trigger once that list holds at least one rune.
 */
using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using System.Collections.Generic;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;


namespace FensaRo.Garrison.Tutorial
{
    public class WaitForRuneIdentified : TutorialAction
    {
        private List<RuneItem> _AllRunes;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            _AllRunes = InventoryManager.Instance.GetAllRunes();
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Checks the list obtained on entry; no new fetch is made on update.
            if (_AllRunes.Count > 0)
            {
                animator.SetTrigger(ContinueTriggerName);
            }
        }

	}
}
