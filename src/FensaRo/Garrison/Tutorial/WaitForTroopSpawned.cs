/*
 * Tutorial step that waits until a local hero of TroopType is alive. When the spawn is not
 * mandatory, it also advances once the local team cannot pay that hero's mana cost. In generic
 * mode, the troop type is taken on each update from a hero card index held in an animator integer
 * named after the current tutorial stage, and that integer is reset to -1 on exit. Nothing happens
 * while IsEnemy is set.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class WaitForTroopSpawned : TutorialAction
    {

        #region Public Fields
        public ItemIDRef TroopType;
        public bool IsEnemy;
        public bool IsGeneric;
        public bool IsMandatory;
        #endregion

        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
        }
        #endregion

        #region Update Tutorial Logic

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!this.IsEnemy)
            {
                if (this.IsGeneric)
                {
                    // The parameter name is built from the stage. For example, stage 3 reads
                    // Tutorial3RespawnReminderCardIndex.
                    int reminderCardIndex = animator.GetInteger("Tutorial" + GameFlow.Instance.CurrentTutorialStage + "RespawnReminderCardIndex");
                    // Only positive indices replace TroopType. A value of 0 or -1 keeps the type
                    // from the previous update or the inspector.
                    if (reminderCardIndex > 0)
                    {
                        // Overwrites the serialized field, so the new type stays on this behaviour
                        // instance after the state ends.
                        this.TroopType = CombatManager.Instance._UI._CombatView.GetHeroCardTroopTypeByIndex(reminderCardIndex);
                    }
                }
                
                TroopUnit unit = CombatManager.Instance.LocalTeam.GetHeroByType(this.TroopType);
                // Advances when the hero is alive. Otherwise, if IsMandatory is false, it advances
                // when Resource is below the hero's mana cost, for example 3 resource against a
                // cost of 5.
                if (!unit.UnitStats.IsDead ||
                    (!this.IsMandatory && CombatManager.Instance.LocalTeam.Resource < unit.m_troopItem.troopInfo.element.mana))
                {
                    animator.SetTrigger(this.ContinueTriggerName);
                }
            }
        }

        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (this.IsGeneric)
            {
                // Clearing the index to -1 makes the next generic visit keep TroopType until a
                // positive index is written again.
                animator.SetInteger("Tutorial" + GameFlow.Instance.CurrentTutorialStage + "RespawnReminderCardIndex", -1);
            }
        }
        #endregion
    }
}
