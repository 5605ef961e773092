/*
 * HandleStatusChange only logs a warning naming the event; it changes no state and posts no
 * notification.
 */
using FensaRo;
using UnityEngine;

namespace FensaRo.Garrison.Network.StatusResponse
{
    public class StatusEncryptionFailedToEstablish
    {
        public StatusEncryptionFailedToEstablish()
        {

        }

        public static void HandleStatusChange()
        {
            Debug.LogWarning ("EncryptionFailedToEstablish Event");
        }
    }
}
