/*
 * On entering its state, looks up the inventory item for TroopType and keeps it as a TroopItem.
 * Each update then sets the continue trigger once that troop has more than two skills, for example
 * three. If the lookup returns null, an error is logged and the troop field is left as it was.
 */
using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Tutorial
{
    public class WaitForSkillUnlocked : TutorialAction
    {
        public ItemIDRef TroopType;
        private TroopItem _TargetTroop;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            var _TroopInventoryItem = InventoryManager.Instance.GetItemById((int)TroopType);
            if (_TroopInventoryItem != null)
            {
                _TargetTroop = (TroopItem)_TroopInventoryItem;
                if (_TargetTroop == null)
                {
                    Debug.LogError("Can not find target troop!");
                    return;
                }
            }
            else
            {
                Debug.LogError("Can not find target troop!");
                return;
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Two skills is not enough; the count must reach three. The null check makes updates
            // do nothing while no troop is held.
            if (_TargetTroop != null && _TargetTroop.skills.Count > 2)
            {
                animator.SetTrigger(ContinueTriggerName);
            }
        }
	}
}
