/*
 * Raises the local player's resource for the listed troop types when the state is entered. On
 * exit, it writes the team's current resource back through the game room.
 */
using UnityEngine;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.Tutorial
{
    public class PrepareTroopResource : TutorialAction
    {
        public Utils.MySqlSerialization.ItemIDRef[] TroopTypes;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            var myTeam = CombatManager.Instance.LocalTeam;

            // For each type, sets the resource to the team's current value plus that troop's
            // level-1 mana, keyed by the local client's master ID.
            foreach (var type in TroopTypes)
                GameRoom.Instance.SetPlayerResource(NetworkManager.Instance.Client.MasterID, myTeam.Resource + GarrisonSingleton<TroopsManager>.Instance.GetTroopByTypeAndLevel(type, 1).element.mana);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            var myTeam = CombatManager.Instance.LocalTeam;

            // Writes back myTeam.Resource as read at that moment, once per listed type.
            foreach (var type in TroopTypes)
                GameRoom.Instance.SetPlayerResource(NetworkManager.Instance.Client.MasterID, myTeam.Resource);
        }
    }
}
