/*
 * Only logs how many variables an UpdatePlayerVariables response carries. Nothing from the list is
 * applied here, and a null list is skipped.
 */
using UnityEngine;
using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnUpdatePlayerVariablesHandler
    {
        public static void HandleEvent(NMOperation.UpdatePlayerVariables evt)
        {
            var variables = evt.Response.GetVariableList();
            if (variables != null) {
                Debug.LogWarning("OnUpdatePlayerVariablesHandler receive " + variables.Count);
            }
        }
    }
}
