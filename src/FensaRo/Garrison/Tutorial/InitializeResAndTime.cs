/*
 * On state entry, sets the local player's resource through the game room to InitialResource, which
 * defaults to 10000.
 */
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    public class InitializeResAndTime : TutorialAction
    {
        public int InitialResource = 10000;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            GameRoom.Instance.SetPlayerResource(NetworkManager.Instance.Client.MasterID, InitialResource);
        }
    }
}
