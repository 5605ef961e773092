/*
 * Tutorial step that waits for a kind of unit to be removed, with a different test per TroopType.
 * FOOTSOLDIER waits for team 2 to have no foot soldiers left, RESOURCEPOINT for the local team to
 * hold a resource point, AEGIS for that hero of the first remote team to go inactive, and
 * DEFENSETOWER for any tower of the first remote team to be dead. Team references, and for AEGIS
 * the target hero, are captured on entry. Any other TroopType never fires.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class WaitForTroopDead : TutorialAction {

        #region Public Fields
        public ItemIDRef TroopType;
        /// <summary>
        /// Read only in the RESOURCEPOINT case.
        /// </summary>
        public Vector3 TargetResPointLoc;
        #endregion

        #region Private Fields
        private TeamManager _LocalTeam;
        private TeamManager _EnemyTeam;
        private TroopUnit _TargetTroop;
        #endregion

        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            this._LocalTeam = CombatManager.Instance.LocalTeam;
            // Team id 2 is fixed. Only the FOOTSOLDIER case reads this reference.
            this._EnemyTeam = CombatManager.Instance.GetTeamManagerById(2);
            if (this.TroopType == ItemIDRef.AEGIS)
            {
                // Only AEGIS needs a stored hero. It is taken from RemoteTeams[0], which must
                // exist when the state is entered.
                this._TargetTroop = CombatManager.Instance.RemoteTeams[0].GetHeroByType(this.TroopType);
            }
        }
        #endregion

        #region Update Tutorial Logic

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (this.TroopType == ItemIDRef.FOOTSOLDIER)
            {
                if (this._EnemyTeam.FootSoldierNum == 0)
                {
                    animator.SetTrigger(this.ContinueTriggerName);
                }
            }
            else if(this.TroopType == ItemIDRef.RESOURCEPOINT)
            {
                // Only the local team's points are scanned. A point is found whenever the local
                // team has at least one, and the distance to TargetResPointLoc only decides which
                // point is held.
                ResUnit ultraCrystal = null;
                float closestDistance = float.PositiveInfinity;
                foreach (ResUnit resPoint in CombatManager.Instance.LocalTeam.TeamResPoints)
                {
                    float distance = Vector3.Distance(resPoint.transform.position, this.TargetResPointLoc);
                    if (distance < closestDistance)
                    {
                        ultraCrystal = resPoint;
                        closestDistance = distance;
                    }
                }
                if (ultraCrystal != null)
                {
                    animator.SetTrigger(this.ContinueTriggerName);
                }
            }
            else if (this.TroopType == ItemIDRef.AEGIS)
            {
                if (this._TargetTroop != null)
                {
                    // Tests activeSelf rather than a dead flag, so a hero whose GameObject is
                    // disabled counts as gone.
                    if (!this._TargetTroop.gameObject.activeSelf)
                    {
                        animator.SetTrigger(this.ContinueTriggerName);
                    }
                }
            }
            else if (this.TroopType == ItemIDRef.DEFENSETOWER)
            {
                // Fires once any single tower of the first remote team is dead, not all of them.
                if (CombatManager.Instance.RemoteTeams[0].towers.Exists(x => x.UnitStats.IsDead == true))
                {
                    animator.SetTrigger(this.ContinueTriggerName);
                }
            }
        }
        #endregion
    }
}
