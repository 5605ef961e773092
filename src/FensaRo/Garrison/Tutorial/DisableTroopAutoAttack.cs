/*
 * Sets the ForcedEnemySeekingOff flag on the AI of one hero, chosen by type, from either the local
 * team or the first remote team, when the state is entered.
 */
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
    public class DisableTroopAutoAttack : TutorialAction
    {
        public ItemIDRef troopType;
        public bool IsLocalTroop;
        /// <summary>
        /// Defaults to true, so the step stops the hero from seeking enemies on its own; setting it
        /// false in a later step turns seeking back on.
        /// </summary>
        public bool IsDisable = true;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (IsLocalTroop)
            {
                CombatManager.Instance.LocalTeam.GetHeroByType(troopType).TroopAI.ForcedEnemySeekingOff = IsDisable;
            }
            else
            {
                CombatManager.Instance.RemoteTeams[0].GetHeroByType(troopType).TroopAI.ForcedEnemySeekingOff = IsDisable;
            }
        }
    }
}
