/*
 * Tutorial step that waits for a local hero of AttackingTroopType to attack a unit of
 * AttackedTroopType. The hero is looked up once on entry. Each update then checks whether it is
 * attacking and what type its target is.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class WaitForTroopAttack : TutorialAction {

        #region Public Fields
        public ItemIDRef AttackingTroopType;
        public ItemIDRef AttackedTroopType;
        #endregion

        #region Private Fields
        private TroopUnit _AttackingUnit;
        #endregion

        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            TeamManager localTeam = CombatManager.Instance.LocalTeam;
            this._AttackingUnit = localTeam.GetHeroByType(this.AttackingTroopType);
            // A missing unit is only logged. The update check then skips every frame, so the step
            // never advances.
            if (!this._AttackingUnit)
            {
                Debug.LogError("Can not find such unit!");
            }
        }
        #endregion

        #region Update Tutorial Logic

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (this._AttackingUnit)
            {
                // IsAttacking is tested first, so Target is read only while an attack is under
                // way.
                if (this._AttackingUnit.TroopAttack.IsAttacking && this._AttackingUnit.TroopAttack.Target.TroopType == this.AttackedTroopType)
                {
                    animator.SetTrigger(this.ContinueTriggerName);
                }
            }
        }
        #endregion
    }
}
