/*
 * Tutorial step that waits for the player to select a particular unit in the combat view, or for a
 * resource point near a given location to belong to the local team. For friendly targets, the
 * selected unit's troop type must equal TroopType. For enemy targets, the selected unit must be of
 * CurrentSelectedTroopType and its AI target must be of TroopType. The click check fires at most
 * once through _IsTroopClicked, while the resource point check runs on every update regardless.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class WaitForClickTroop : TutorialAction {

        #region Public Fields
        /// <summary>
        /// Compared with the selected unit's m_troopItem.TroopType for friendly selection, and with
        /// the AI target's TroopType when IsEnemy is set.
        /// </summary>
        public ItemIDRef TroopType;
        public bool IsEnemy;
        public ItemIDRef CurrentSelectedTroopType;
        /// <summary>
        /// Reference location: the resource point closest to it across both teams is the one
        /// checked.
        /// </summary>
        public Vector3 TargetResPointLoc;
        #endregion

        #region Private Fields
        private TeamManager _TargetTeam;
        /// <summary>
        /// Set once a matching click has fired the trigger, so the click branch does not fire
        /// again.
        /// </summary>
        private bool _IsTroopClicked;
        #endregion

        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
        }
        #endregion

        #region Update Tutorial Logic

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!this._IsTroopClicked)
            {
                // Uses Unity object truthiness, which is false when nothing is selected or the
                // selected unit has been destroyed.
                if (CombatManager.Instance._UI._CombatView.selectedUnit)
                {
                    if (!this.IsEnemy && CombatManager.Instance._UI._CombatView.selectedUnit.m_troopItem.TroopType == TroopType)
                    {
                        this._IsTroopClicked = true;
                        animator.SetTrigger(this.ContinueTriggerName);
                    }
                    else if (this.IsEnemy && CombatManager.Instance._UI._CombatView.selectedUnit.TroopType == this.CurrentSelectedTroopType &&
                            CombatManager.Instance._UI._CombatView.selectedUnit.TroopAI.TargetUnitBase != null &&
                            CombatManager.Instance._UI._CombatView.selectedUnit.TroopAI.TargetUnitBase.TroopType == this.TroopType)
                    {
                        this._IsTroopClicked = true;
                        animator.SetTrigger(this.ContinueTriggerName);
                    }
                }
            }

            // Independent of the click flag, so this can fire the trigger on every update once its
            // condition holds.
            if (IsEnemy && TroopType == ItemIDRef.RESOURCEPOINT)
            {
                ResUnit ultraCrystal = null;
                float closestDistance = float.PositiveInfinity;
                // Nearest-point search over both teams' resource points. Strict less-than keeps
                // the first point found on ties, and local team points are visited first.
                foreach (ResUnit resPoint in CombatManager.Instance.LocalTeam.TeamResPoints)
                {
                    float distance = Vector3.Distance(resPoint.transform.position, this.TargetResPointLoc);
                    if (distance < closestDistance)
                    {
                        ultraCrystal = resPoint;
                        closestDistance = distance;
                    }
                }
                foreach (ResUnit resPoint in CombatManager.Instance.NPCTeam.TeamResPoints)
                {
                    float distance = Vector3.Distance(resPoint.transform.position, this.TargetResPointLoc);
                    if (distance < closestDistance)
                    {
                        ultraCrystal = resPoint;
                        closestDistance = distance;
                    }
                }
                // Fires only when the nearest point across both lists belongs to the local team.
                // For example, if an NPC point is closer to TargetResPointLoc than any local
                // point, nothing fires.
                if (ultraCrystal != null && CombatManager.Instance.LocalTeam.TeamId == ultraCrystal.TeamID)
                {
                    animator.SetTrigger(this.ContinueTriggerName);
                }
            }
        }
        #endregion
    }
}
