/*
 * Handles a server reply to a room action, either leaving a room or creating or joining one. A
 * zero return code with QuitRoom set makes the client leave the room for the given master ID. When
 * that ID is not the local client's, the combat manager is told the opponent left, but only during
 * combat. A non-empty JoinedRoom name makes the client join that room. Each error code logs a
 * message and shows a dialog whose single action pushes the flow back to the WORLD stage.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.LanvoFen;
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Utils;

namespace FensaRo.Garrison.Network.ResponseHandlers {
	public class OnRoomActionHandler {

		public static void HandleEvent(NMOperation.RoomAction evt) {

			if (evt.ReturnCode == 0) {
				if (evt.Response.QuitRoom) {

					int masterid = evt.Response.MasterID;
					// A zero master ID falls back to the local client's ID, so the leave is
					// treated as the local player's and the opponent check below is skipped.
					if (masterid == 0) {
						Debug.LogError("invalid response, master id is 0");
						masterid = NetworkManager.Instance.Client.MasterID;
					}
					NetworkManager.Instance.Client.LeaveRoom(masterid);

					// LeaveRoom has already been called by this point, so a wrong stage only logs
					// an error and does not stop the leave.
					if (masterid != NetworkManager.Instance.Client.MasterID) { // opponent leaves

						if (FensaRo.Garrison.Common.GameFlow.Instance.CurrentStage != OverallStage.COMBAT) {
							Debug.LogError("Invalid Stage, cannot leave room");
						} else {
							CombatManager.Instance.OnOpponentLeaveRoom();
						}

					}
					return;

				} else if (string.IsNullOrEmpty(evt.Response.JoinedRoom) == false) { // create or join room succ

                    Debug.Log(string.Format("<color=blue>{0} successfully joined room {1}({2})</color>", evt.Response.MasterID, evt.Response.JoinedRoom, 
                        evt.Response.NewRoomType.ToString()));

					{
						NetworkManager.Instance.Client.JoinRoom(evt.Response.JoinedRoom);
					}

				} else {
					Debug.LogError("not join room");
				}

			} else {
				// Codes 102 and 103 share the no-internet message, while 104, 101 and 100 each
				// have their own text. Any other code uses the generic server-error dialog.
				switch (evt.ReturnCode) {
				case 102:
				case 103:
					Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to create or join room: error={0}", evt.ReturnCode);
					UIMessageView.Show(LOC.TXT("__ERROR"), LOC.TXT("__NO_INTERNET"), UIMessageView.IconType.NONE, false,
						new List<UnityEngine.Events.UnityAction>()
						{
							delegate {
								GameFlow.Instance.PushNext(OverallStage.WORLD, true);
							}});
					break;
				case 104:
					Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to create or join room, not enough energy: error={0}", evt.ReturnCode);
					// The missing-currency text is built from two localized halves placed around
					// the localized energy currency name.
					UIMessageView.Show(LOC.TXT("__ERROR"), 
						string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") +"{0}"+ LOC.TXT("__CURRENCYNOTENOUGH1"), 
							LOC.TXT(LocalizedStrings.GetCurrencyLOC(MySqlSerialization.CurrencyType.ENERGY))), UIMessageView.IconType.NONE, false,
						new List<UnityEngine.Events.UnityAction>()
						{
							delegate {
								GameFlow.Instance.PushNext(OverallStage.WORLD, true);
							}});
					break;
				case 101:
					Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>not supported combat type, must be hacking? error={0}", evt.ReturnCode);
					UIMessageView.Show(LOC.TXT("__ERROR"), LOC.TXT("__UNSUPPORTEDGAMETYPE"), UIMessageView.IconType.NONE, false,
						new List<UnityEngine.Events.UnityAction>()
						{
							delegate {
								GameFlow.Instance.PushNext(OverallStage.WORLD, true);
							}});
					break;
				case 100:
					Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to create or join room, empty troops: error={0}", evt.ReturnCode);
					UIMessageView.Show(LOC.TXT("__ERROR"), LOC.TXT("__INVALIDOPERATION"), UIMessageView.IconType.NONE, false,
						new List<UnityEngine.Events.UnityAction>()
						{
							delegate {
								GameFlow.Instance.PushNext(OverallStage.WORLD, true);
							}});
					break;
				default:
					Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to create or join room: error={0}", evt.ReturnCode);
					UIMessageView.ShowServerError(new List<UnityEngine.Events.UnityAction>() {
						delegate {
							GameFlow.Instance.PushNext(OverallStage.WORLD, true);
						}
					});
					break;
				}
			}
		}
	}
}
