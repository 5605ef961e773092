/*
 * Shows server-wide notices: on success the reply's Message and ServerMessage are each shown
 * through the server-wide message UI when not empty, and a nonzero return code only logs an error.
 */
using UnityEngine;
using FensaRo.Garrison.World;

using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;

namespace FensaRo.Garrison.Network.ResponseHandlers {
    public class OnNotificationEventHandler {

        public OnNotificationEventHandler() {

        }

        public static void HandleEvent(NMOperation.NotificationEvent evt) {
            if (evt.ReturnCode == 0) {
                if (!string.IsNullOrEmpty(evt.Response.Message)) {
                    WorldManager.Instance._UI.ShowServerWideMessageUI(evt.Response.Message);
                }

                // Both texts can be shown for one reply, Message first.
                if (!string.IsNullOrEmpty(evt.Response.ServerMessage)) {
                    WorldManager.Instance._UI.ShowServerWideMessageUI(evt.Response.ServerMessage);
                }
            } else {
                Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to receive server notification: {0}", evt.ReturnCode);
            }
        }
    }
}
