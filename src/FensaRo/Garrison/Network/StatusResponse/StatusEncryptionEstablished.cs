/*
 * HandleStatusChange only logs a warning naming the event; it changes no state or notification.
 */
using FensaRo;
using UnityEngine;

namespace FensaRo.Garrison.Network.StatusResponse
{
    public class StatusEncryptionEstablished
    {
        public StatusEncryptionEstablished()
        {

        }

        public static void HandleStatusChange()
        {
            Debug.LogWarning ("EncryptionEstablished Event");
        }
    }
}
