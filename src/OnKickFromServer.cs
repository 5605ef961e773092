/*
 * Reacts to the server dropping the client: reconnecting is turned off first, then a warning
 * dialog is shown whose single action restarts the game.
 */
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Garrison.NMEvents;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;

public class OnKickFromServer
{
	public OnKickFromServer ()
	{
	}

	public static void HandleEvent (KickFromServer evt)
	{
		Debug.Log ("kicked by server " + evt.Reason);

		GameFlow.Instance.AllowToReconnect = false;
		switch (evt.Reason) {
		case KickFromServerReason.AnotherDeviceLogin:
		case KickFromServerReason.ReconnectOrAnotherDeviceLogin:
			UIMessageView.Show (
				LOC.TXT ("__WARNING"),
				LOC.TXT ("__NO_INTERNET"),
				UIMessageView.IconType.WARNING,
				false,
				new List<UnityEngine.Events.UnityAction> () { () => {
					GameFlow.RestartGame ();
				}});
			break;
		default:
			// Reasons not listed above are logged as errors but get the same dialog and restart.
			Debug.LogError ("unhandled kick from server reason: " + evt.Reason);
			UIMessageView.Show (
				LOC.TXT ("__WARNING"),
				LOC.TXT ("__NO_INTERNET"),
				UIMessageView.IconType.WARNING,
				false,
				new List<UnityEngine.Events.UnityAction> () { () => {
					GameFlow.RestartGame ();
				}});
			break;
		}
	}
}
