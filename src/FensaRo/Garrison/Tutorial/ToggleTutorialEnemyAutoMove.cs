/*
 * Turns auto-move on or off for the opponent, meaning the first room player whose master ID
 * differs from the local client's. The room must hold such a player.
 */
using FensaRo.Garrison.Common;
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleTutorialEnemyAutoMove : TutorialAction
    {
        public bool IsEnabled = false;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            var enemy = GameRoom.Instance.CurrentRoomPlayers.Find(x => x.MasterID != NetworkManager.Instance.Client.MasterID);
            GameRoom.Instance.SetPlayerAutoMove(enemy.MasterID, IsEnabled);
        }
    }
}
