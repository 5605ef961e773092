/*
 * Tutorial step that waits until the local team's SelectedHeroes list holds exactly Num entries.
 * It fires the continue trigger on each update while that holds.
 */
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Tutorial
{
    public class WaitForNumberOfTroopSelected : TutorialAction {

        #region Public Fields
        public int Num;
        #endregion

        #region Private Fields
        private List<TroopUnit> _SelectedTroops = new List<TroopUnit>();
        #endregion

        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // The list is fetched once on entry, and only its Count is read afterwards.
            this._SelectedTroops = CombatManager.Instance.LocalTeam.SelectedHeroes;
        }
        #endregion

        #region Update Tutorial Logic

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // This is an exact match: with Num 2, selecting three units does not advance.
            if (this._SelectedTroops.Count == this.Num)
            {
                animator.SetTrigger(this.ContinueTriggerName);
            }
        }
        #endregion
    }
}
