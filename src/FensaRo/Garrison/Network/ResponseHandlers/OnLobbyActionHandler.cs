/*
 * Logs whether the player joined or left the lobby on success; on a nonzero return code it logs
 * the code and shows a server error message carrying one action that quits the application.
 */
using FensaRo;
using UnityEngine;

using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;

using System.Collections.Generic;

using FensaRo.Garrison.Common;
using UnityEngine.Events;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnLobbyActionHandler { 

		public static void HandleEvent(NMOperation.LobbyAction evt) {

			if (evt.ReturnCode == 0) {
				// IsJoin only picks the log message; neither branch changes any state.
				if (evt.Response.IsJoin) {
					Debug.Log("<color=maroon>RESPONSE: </color>Joined Lobby");
				}
				else {
					Debug.Log("<color=maroon>RESPONSE: </color>Left Lobby");
				}
			}
			else {
				Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed LobbyAction: {0}", evt.ReturnCode);
                List<UnityAction> actions = new List<UnityAction>();
                actions.Add(() => ClientUtils.QuitApplication());
                UIMessageView.ShowServerError(actions);
            }
		}
	}
}
