/*
 * Entering the state does nothing. Each update asks the inventory manager for every type in
 * TroopTypes and sets the continue trigger for each one found. Any single listed troop being in
 * the inventory is therefore enough to continue.
 */
using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;

namespace FensaRo.Garrison.Tutorial
{
    public class WaitForTroopUnlocked : TutorialAction
    {
        public ItemIDRef[] TroopTypes;
        private InventoryItem _TroopInventoryItem;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            foreach (var _type in TroopTypes)
            {
                // The field holds only the most recent lookup result; the trigger is decided item
                // by item inside the loop.
                _TroopInventoryItem = InventoryManager.Instance.GetItemById((int)_type);
                if (_TroopInventoryItem != null)
                {
                    animator.SetTrigger(ContinueTriggerName);
                }
            }
        }
	}
}
