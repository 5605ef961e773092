/*
 * A tutorial step that attaches or removes TutorialTriggerLine components on the local team's
 * units. With FOOTSOLDIER it acts on every entry in TeamSoldiers; with any other ItemIDRef it acts
 * on the single hero that GetHeroByType returns for that type. When adding, the two X coordinates
 * are copied onto each new component; when removing they are ignored.
 */
using FensaRo.Garrison.Combat;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    // Add Position Trigger in run-time to set transferable settings on specified team and hero
    public class AddPositionTrigger : TutorialAction
    {
        public ItemIDRef TroopType;//设置英雄或者整队类型
        public float TriggerLine1X;//设置触发线1的X轴坐标
        public float TriggerLine2X;//设置触发线2的X轴坐标
        public bool IsRemove;//可以把PositonTrigger移除 

        /// <summary>
        /// Runs when the state is entered; IsRemove decides whether components are removed or
        /// added.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (IsRemove == true)
            {
                switch (TroopType)
                {
                    case ItemIDRef.FOOTSOLDIER:
                        // Removes the component from every soldier in the list at this moment.
                        var teamSoldiers = CombatManager.Instance.LocalTeam.TeamSoldiers;
                        foreach (var troopUnit in teamSoldiers)
                        {
                            Destroy(troopUnit.gameObject.GetComponent<TutorialTriggerLine>());
                        }
                        break;
                    default:
                        // Any other type removes the component from the one hero found for that
                        // type.
                        Destroy(CombatManager.Instance.LocalTeam.GetHeroByType(TroopType).GetComponent<TutorialTriggerLine>());
                        break;
                }
            }
            else
            {
                switch (TroopType)
                {
                    case ItemIDRef.FOOTSOLDIER:
                        var teamSoldiers = CombatManager.Instance.LocalTeam.TeamSoldiers;
                        foreach (var troopUnit in teamSoldiers)
                        {
                            // Soldiers that already have a trigger line are skipped, so entering
                            // the state again neither stacks components nor resets their X values.
                            if (troopUnit.gameObject.GetComponent<TutorialTriggerLine>() == null)
                            {
                                //Add Trigger Line component to the soldier
                                var trigger = troopUnit.gameObject.AddComponent<TutorialTriggerLine>();
                                trigger.triggerLine1X = TriggerLine1X;
                                trigger.triggerLine2X = TriggerLine2X;
                            }
                        }
                        break;
                    default:
                        // Adds a component each time the state is entered, without the existence
                        // check the soldier branch makes.
                        var unit = CombatManager.Instance.LocalTeam.GetHeroByType(TroopType).gameObject
                            .AddComponent<TutorialTriggerLine>();
                        unit.triggerLine1X = TriggerLine1X;
                        unit.triggerLine2X = TriggerLine2X;
                        break;
                }

            }
        }
    }
}
