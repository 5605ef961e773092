/*
 * Starts tutorial combat for the local team, and for the first remote team when SameForEnemy is
 * set, passing each team a callback. With IsAddingTriggerLine set, the local callback adds trigger
 * lines to local soldiers and disables their outlines; every other callback does nothing. Nothing
 * happens when IsSpawning is false.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleTutorialFootmenSpawn : TutorialAction
    {
        public bool IsSpawning = false;
        public bool IsAddingTriggerLine = true;
        public bool SameForEnemy = false;
        /// <summary>
        /// Copied onto each TutorialTriggerLine added to a local soldier; 0 by default.
        /// </summary>
        public float TriggerLine1X = 0f;
        public float TriggerLine2X;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (IsSpawning)
            {
                if (IsAddingTriggerLine)
                {
                    CombatManager.Instance.LocalTeam.StartTutorialCombat(AddTriggerLineAndRemoveSihouettes);
                    if (SameForEnemy)
                    {
                        CombatManager.Instance.RemoteTeams[0].StartTutorialCombat(() => { return; });
                    }
                }
                else
                {
                    CombatManager.Instance.LocalTeam.StartTutorialCombat(() => { return; });
                    if (SameForEnemy)
                    {
                        CombatManager.Instance.RemoteTeams[0].StartTutorialCombat(() => { return; });
                    }
                }
            }
        }

        /// <summary>
        /// Public and passed as the local team's callback. It walks the local soldiers as they are
        /// at the moment it runs.
        /// </summary>
        public void AddTriggerLineAndRemoveSihouettes()
        {
            var soldiers = CombatManager.Instance.LocalTeam.TeamSoldiers;
            foreach (var soldier in soldiers)
            {
                // This check keeps one trigger line per soldier when the method runs more than
                // once. Soldiers that already have one keep their old X values.
                if (!soldier.gameObject.GetComponent<TutorialTriggerLine>())
                {
                    var trigger = soldier.gameObject.AddComponent<TutorialTriggerLine>();
                    trigger.triggerLine1X = TriggerLine1X;
                    trigger.triggerLine2X = TriggerLine2X;
                }
                // Outlines are turned off for every local soldier, including soldiers that already
                // had a trigger line.
                var outline = soldier.gameObject.GetComponent<ModelOutline>();
                if (outline)
                    outline.enabled = false;
            }
        }
    }
}
