/*
 * Deactivates the GameObjects of the listed unit types when the state is entered. Defense towers
 * come from the enemy or the local team, depending on IsEnemy. Resource points always come from
 * the NPC team. Types are handled in array order, and any type without a case is skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using FensaRo.Garrison.UI;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.UI;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class DisableTroop : TutorialAction
    {
        /// <summary>
        /// Each entry is handled on its own; listing both supported types disables both groups in
        /// one step.
        /// </summary>
        public ItemIDRef[] TroopTypes;
        public bool IsEnemy;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            foreach (ItemIDRef troopType in TroopTypes)
            {
                switch (troopType)
                {
                    case ItemIDRef.DEFENSETOWER://5000
                        {
                            if (IsEnemy)
                            {
                                // Only the first remote team's towers are affected.
                                List<UnitBase> DefTowers = CombatManager.Instance.RemoteTeams[0].towers;
                                foreach (UnitBase tower in DefTowers)
                                {
                                    tower.gameObject.SetActive(false);
                                }
                            }
                            else
                            {
                                List<UnitBase> DefTowers = CombatManager.Instance.LocalTeam.towers;
                                foreach (UnitBase tower in DefTowers)
                                {
                                    tower.gameObject.SetActive(false);
                                }
                            }


                            break;
                        }

                    case ItemIDRef.RESOURCEPOINT://3500
                        {
                            // IsEnemy is not read here: only NPC-owned resource points are hidden,
                            // and team-owned points stay active.
                            List<ResUnit> npcResPoints = CombatManager.Instance.NPCTeam.TeamResPoints;
                            foreach (ResUnit resPoint in npcResPoints)
                            {
                                resPoint.gameObject.SetActive(false);
                            }

                            break;
                        }
                }
            }
        }
    }
}
