/*
 * On state entry, copies tutorial difficulty values into the offline engine: attack power ratios
 * for the local and enemy sides, an enemy HP ratio and a flag against enemy destruction. With no
 * offline engine, nothing changes.
 */
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    public class SetTutorialDifficulty : TutorialAction
    {
        /// <summary>
        /// Each of these four values is copied into the offline engine field of the same name.
        /// </summary>
        public float LocalAttackPowerRatio = 2;
        public float EnemyAttackPowerRatio = 0.1f;
        public float EnemyHPRatio = 0.5f;
        public bool PreventEnemyDestroying = true;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (NetworkManager.Instance.offlineEngine != null)
            {
                NetworkManager.Instance.offlineEngine.LocalAttackPowerRatio = LocalAttackPowerRatio;
                NetworkManager.Instance.offlineEngine.EnemyAttackPowerRatio = EnemyAttackPowerRatio;
                NetworkManager.Instance.offlineEngine.PreventEnemyDestroying = PreventEnemyDestroying;
                NetworkManager.Instance.offlineEngine.EnemyHPRatio = EnemyHPRatio;
            }
        }
    }
}
