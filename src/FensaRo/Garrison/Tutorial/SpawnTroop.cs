/*
 * Spawns the configured troops at their positions for the local or enemy side, then copies
 * difficulty values into the offline engine. A defense tower entry stops the spawn loop and runs
 * the tutorial manager's preparation step. If the setup is for the enemy, contains a tower and has
 * WillTroopMove off, every first-remote-team soldier is also set to ignore auto-move.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;

namespace FensaRo.Garrison.Tutorial
{
    public class SpawnTroop : TutorialAction
    {

        public Utils.MySqlSerialization.ItemIDRef[] TroopTypes;
        /// <summary>
        /// This array drives the spawn loop, so TroopTypes needs at least as many entries.
        /// </summary>
        public Vector3[] TroopPositions;
        public bool IsMyTeam;
        public bool WillTroopMove;

        public float LocalAttackPowerRatio = 2;
        public float EnemyAttackPowerRatio = 0.1f;
        public float EnemyHPRatio = 0.5f;
        public bool PreventEnemyDestroying = true;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            for (int i = 0; i < TroopPositions.Length; i++)
            {
                // Example: types [A, DEFENSETOWER, B] spawn only A, then run the preparation step
                // and stop, so B is never spawned.
                if (TroopTypes[i] == Utils.MySqlSerialization.ItemIDRef.DEFENSETOWER)
                {
                    CombatManager.Instance.TutorialManager.ShowTutorialOnePreparations();
                    break;
                }

                // Team number 1 is the local side and 2 the enemy; the second argument is passed
                // as 0.
                CombatManager.Instance.ReqSpawnTroop(TroopPositions[i], 0.0f, (int)TroopTypes[i], IsMyTeam ? 1 : 2);
            }

            // Each of these four values is copied into the offline engine field of the same name,
            // only when that engine exists.
            if (NetworkManager.Instance.offlineEngine != null)
            {
                NetworkManager.Instance.offlineEngine.LocalAttackPowerRatio = LocalAttackPowerRatio;
                NetworkManager.Instance.offlineEngine.EnemyAttackPowerRatio = EnemyAttackPowerRatio;
                NetworkManager.Instance.offlineEngine.PreventEnemyDestroying = PreventEnemyDestroying;
                NetworkManager.Instance.offlineEngine.EnemyHPRatio = EnemyHPRatio;
            }

            // Checks the whole type list, including entries after a tower that were not spawned.
            // The break stops after the first tower, so the soldiers are updated once.
            if (!WillTroopMove && !IsMyTeam)
                foreach (var type in TroopTypes)
                    if (type == Utils.MySqlSerialization.ItemIDRef.DEFENSETOWER)
                    {
                        var troopArray = CombatManager.Instance.RemoteTeams[0].TeamSoldiers;
                        foreach (var troop in troopArray)
                            troop.TroopAI.ForcedIgnoreAutoMove = true;
                        break;
                    }
        }
    }
}
