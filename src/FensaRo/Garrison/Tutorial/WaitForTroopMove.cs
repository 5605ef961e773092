/*
 * Tutorial step that waits for a local hero of MovingTroopType to move away from where it stood
 * when the state was entered. It measures straight-line distance from that start point, so walking
 * away and back again does not count.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class WaitForTroopMove : TutorialAction {

        #region Public Fields
        public ItemIDRef MovingTroopType; 
        #endregion

        #region Private Fields
        private TroopUnit _MovingUnit;
        private Vector3 _InitTroopPos;
        #endregion

        #region Const Variables
        /// <summary>
        /// Distance in world units from the starting position. For example, a hero 0.15 from its
        /// start passes, and one at 0.05 does not.
        /// </summary>
        private const float MOVE_TRIGGER_THRESHOLD = 0.1f;
        #endregion

        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            TeamManager localTeam = CombatManager.Instance.LocalTeam;
            this._MovingUnit = localTeam.GetHeroByType(this.MovingTroopType);
            if (!this._MovingUnit)
            {
                Debug.LogError("Can not find such unit!");
                // Returning early leaves _InitTroopPos unset for this entry. The update check
                // skips while _MovingUnit is missing, so that position is not used.
                return;
            }
            this._InitTroopPos = this._MovingUnit.transform.position;
        }
        #endregion

        #region Update Tutorial Logic

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Unity object truthiness also turns false if the hero is destroyed after entry, which
            // stops the check.
            if (this._MovingUnit)
            {
                float moveDistance = Vector3.Distance(this._MovingUnit.transform.position, this._InitTroopPos);
                if (moveDistance > MOVE_TRIGGER_THRESHOLD)
                {
                    animator.SetTrigger(this.ContinueTriggerName);
                }
            }
        }
        #endregion
    }
}
