/*
 * Processes the server's reply to an in-app purchase: a zero return code first confirms the
 * pending purchase for the reply's transaction ID, and both outcomes then report the reply as
 * received for that same ID.
 */
using UnityEngine;
using FensaRo.Garrison.Common;
using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnIAPActionHandler {

        public OnIAPActionHandler()
        {

        }

        public static void HandleEvent(NMOperation.IAPAction evt)
        {
            if (evt.ReturnCode == 0)
            {
                Debug.Log("Our server confirmed our purchase!");
                UnitySingleton<SDKManager>.Instance.UnityIAPSDK.ConfirmPendingPurchase(evt.Response.TransactionID);
                UnitySingleton<SDKManager>.Instance.UnityIAPSDK.ResponseReceived(evt.Response.TransactionID);
            }
            else
            {
                // A failed reply is still reported as received, but the purchase is not confirmed.
                UnitySingleton<SDKManager>.Instance.UnityIAPSDK.ResponseReceived(evt.Response.TransactionID);
                Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed IAPAction: {0}", evt.ReturnCode);
            }
        }
    }
}
