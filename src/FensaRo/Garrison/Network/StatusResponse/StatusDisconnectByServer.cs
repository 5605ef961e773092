/*
 * HandleStatusChange logs a warning and then posts the "DISCONNECTED" notification, so that
 * event's listeners react to this status.
 */
using FensaRo;
using FensaRo.Garrison.Common;
using UnityEngine;

namespace FensaRo.Garrison.Network.StatusResponse
{
    public class StatusDisconnectByServer
    {
        public StatusDisconnectByServer()
        {

        }

        public static void HandleStatusChange()
        {
            Debug.LogWarning ("DisconnectByServer Event");

            Notification.PostEvent("DISCONNECTED");
        }
    }
}
