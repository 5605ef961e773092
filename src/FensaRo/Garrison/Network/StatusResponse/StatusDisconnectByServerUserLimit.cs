/*
 * HandleStatusChange only logs a warning naming the event; it changes no state and posts no
 * notification.
 */
using FensaRo;
using UnityEngine;

namespace FensaRo.Garrison.Network.StatusResponse
{
    public class StatusDisconnectByServerUserLimit
    {
        public StatusDisconnectByServerUserLimit()
        {

        }

        public static void HandleStatusChange()
        {
            Debug.LogWarning ("DisconnectByServerUserLimit Event");
        }
    }
}
