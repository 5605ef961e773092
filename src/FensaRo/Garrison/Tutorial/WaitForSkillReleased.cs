/*
 * Tutorial step that waits until a given hero of team 1 uses a skill. OnStateEnter looks the hero
 * up by TroopType. Each update fires the continue trigger when skill SkillIndex is running or its
 * CDPercentage is below 1.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class WaitForSkillReleased : TutorialAction {

        #region Public Fields
        public ItemIDRef TroopType;
        /// <summary>
        /// Index into the hero's skills collection. It must lie within that collection's range.
        /// </summary>
        public int SkillIndex;
        #endregion

        #region Private Fields
        private TeamManager _MyTeam;
        private TroopUnit _TargetTroop;
        #endregion

        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // Team id 1 is fixed here, unlike the steps that use CombatManager.Instance.LocalTeam.
            this._MyTeam = CombatManager.Instance.GetTeamManagerById(1);
            this._TargetTroop = this._MyTeam.GetHeroByType(this.TroopType);
        }
        #endregion

        #region Update Tutorial Logic

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // If no hero of that type was found on entry, this check fails every frame and the
            // step never advances.
            if (this._TargetTroop)
            {
                if (this._TargetTroop.skills[this.SkillIndex].IsRunning || this._TargetTroop.skills[this.SkillIndex].CDPercentage < 1f)
                {
                    animator.SetTrigger(this.ContinueTriggerName);
                }
            }
        }
        #endregion
    }
}
