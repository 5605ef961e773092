/*
 * Starts or stops the combat manager's tutorial troop spawning when the state is entered.
 * IsSpawning decides which of the two calls runs.
 */
using FensaRo.Garrison.Combat;
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleTutorialEnemyHeroSpawn : TutorialAction
    {
        public bool IsSpawning = false;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (IsSpawning)
            {
                CombatManager.Instance.StartSpawnTutorialTroops();
            }
            else
            {
                CombatManager.Instance.StopSpawnTutorialTroops();
            }
        }
    }
}
