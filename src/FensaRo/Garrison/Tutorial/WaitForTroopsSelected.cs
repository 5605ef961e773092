/*
 * Tutorial step that waits until every local hero listed in TroopTypes is selected and no drag
 * gesture is in progress.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class WaitForTroopsSelected : TutorialAction {

        #region Public Fields
        public ItemIDRef[] TroopTypes;
        #endregion

        #region Private Fields
        /// <summary>
        /// Works as a flag: 1 means every hero checked so far is selected. Multiplying by 0 keeps
        /// it at 0 for the rest of the loop.
        /// </summary>
        private int _IsAllTroopSelected = 1;
        #endregion

        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
        }
        #endregion

        #region Update Tutorial Logic

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Reset on each update, so a deselection since the last frame is noticed.
            this._IsAllTroopSelected = 1;

            foreach (ItemIDRef troopType in this.TroopTypes)
            {
                TroopUnit targetTroop = CombatManager.Instance.LocalTeam.GetHeroByType(troopType);
                if (targetTroop == null)
                {
                    // If any listed type has no hero, the whole check is abandoned for this frame
                    // and nothing fires.
                    return;
                }
                if (targetTroop.IsSelected)
                {
                    this._IsAllTroopSelected *= 1;
                }
                else
                {
                    this._IsAllTroopSelected *= 0;
                }

            }
            
            // Waiting for the drag to end means a selection made by dragging counts only after the
            // drag finishes. An empty TroopTypes array leaves the flag at 1 and fires as soon as
            // no drag is active.
            if (this._IsAllTroopSelected == 1 &&
                !CrossPlatformInput.Instance.IsOnDragGesture)
            {
                animator.SetTrigger(this.ContinueTriggerName);
                return;
            }
            
        }
        #endregion
    }
}
