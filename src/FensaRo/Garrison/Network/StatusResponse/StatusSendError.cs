/*
 * HandleStatusChange only logs a warning naming the event and changes no state.
 */
using FensaRo;
using UnityEngine;

namespace FensaRo.Garrison.Network.StatusResponse
{
    public class StatusSendError
    {
        public StatusSendError()
        {

        }

        public static void HandleStatusChange()
        {
            Debug.LogWarning ("SendError Event");
        }
    }
}
