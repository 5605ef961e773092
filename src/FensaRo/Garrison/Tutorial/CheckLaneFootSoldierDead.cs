/*
 * Waits for one lane's foot soldiers to be gone, then advances the tutorial. On entry it takes the
 * TutorialManager's three lane lists and records each unit's NetworkID in the same order. Each
 * frame it treats a unit as gone if it is dead, or if the object at that index now has a different
 * NetworkID, which shows it was reused for another unit. When every unit of lane 0, or every unit
 * of lane 2, is gone, it fires ContinueTriggerName and clears the shared lane lists and its own ID
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Garrison.Combat;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class CheckLaneFootSoldierDead : TutorialAction
    {
        /// <summary>
        /// These hold the TutorialManager's own list objects, not copies, so clearing the manager's
        /// lists later also empties these.
        /// </summary>
        List<Combat.Troop.TroopUnit> Lane0 = new List<Combat.Troop.TroopUnit>();
        List<Combat.Troop.TroopUnit> Lane1 = new List<Combat.Troop.TroopUnit>();
        List<Combat.Troop.TroopUnit> Lane2 = new List<Combat.Troop.TroopUnit>();

        /// <summary>
        /// Parallel to the lane lists by index; the checks in OnStateUpdate depend on both keeping
        /// the same order.
        /// </summary>
        List<int> Lane0NetworkIDs = new List<int>();
        List<int> Lane1NetworkIDs = new List<int>();
        List<int> Lane2NetworkIDs = new List<int>();

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            Lane0 = CombatManager.Instance.TutorialManager.Lane0Fs;
            foreach (Combat.Troop.TroopUnit troopUnit in Lane0)
            {
                Lane0NetworkIDs.Add(troopUnit.NetworkID);
            }

            Lane1 = CombatManager.Instance.TutorialManager.Lane1Fs;
            foreach (Combat.Troop.TroopUnit troopUnit in Lane1)
            {
                Lane1NetworkIDs.Add(troopUnit.NetworkID);
            }

            Lane2 = CombatManager.Instance.TutorialManager.Lane2Fs;
            foreach (Combat.Troop.TroopUnit troopUnit in Lane2)
            {
                Lane2NetworkIDs.Add(troopUnit.NetworkID);
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Works as a running AND: it starts at 1, and any unit still alive with its original
            // ID multiplies it to 0. An empty Lane0 leaves it at 1, so the step continues on the
            // first frame.
            int laneARes = 1;
            for (int i = 0; i < Lane0.Count; i++)
            {
                if (Lane0[i].UnitStats.IsDead || Lane0[i].NetworkID != Lane0NetworkIDs[i])
                {
                    laneARes *= 1;
                }
                else
                {
                    laneARes *= 0;
                }
            }

            if (laneARes == 1)
            {
                animator.SetTrigger(ContinueTriggerName);
                // The lane lists belong to the shared TutorialManager, so later tutorial states
                // see them empty.
                CombatManager.Instance.TutorialManager.Lane0Fs.Clear();
                CombatManager.Instance.TutorialManager.Lane1Fs.Clear();
                CombatManager.Instance.TutorialManager.Lane2Fs.Clear();

                Lane0NetworkIDs.Clear();
                Lane1NetworkIDs.Clear();
                Lane2NetworkIDs.Clear();

                // The return stops lane 2 from also being checked and firing the trigger a second
                // time in the same frame.
                return;
            }

            // Lane 2 gets the same all-gone test; the middle lane is never checked here.
            int laneCRes = 1;
            for (int i = 0; i < Lane2.Count; i++)
            {
                if (Lane2[i].UnitStats.IsDead || Lane2[i].NetworkID != Lane2NetworkIDs[i])
                {
                    laneCRes *= 1;
                }
                else
                {
                    laneCRes *= 0;
                }
            }

            if (laneCRes == 1)
            {
                animator.SetTrigger(ContinueTriggerName);
                CombatManager.Instance.TutorialManager.Lane0Fs.Clear();
                CombatManager.Instance.TutorialManager.Lane1Fs.Clear();
                CombatManager.Instance.TutorialManager.Lane2Fs.Clear();

                Lane0NetworkIDs.Clear();
                Lane1NetworkIDs.Clear();
                Lane2NetworkIDs.Clear();

                return;
            }
        }
    }
}
