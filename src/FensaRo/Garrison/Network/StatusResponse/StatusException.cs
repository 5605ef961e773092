/*
 * HandleStatusChange only logs a warning naming the event and changes no state.
 */
using System;
using FensaRo;
using UnityEngine;

namespace FensaRo.Garrison.Network.StatusResponse
{
    public class StatusException
    {
        public StatusException()
        {

        }

        public static void HandleStatusChange()
        {
            Debug.LogWarning ("Exception Event");
        }
    }
}
