/*
 * On a successful deal response (return code 0), passes the store events from the response to the
 * world UI's store view to fill its deals; any other return code is ignored.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.World;
using UnityEngine;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnDealActionHandler
    {
        public static void HandleEvent(NMOperation.DealAction evt)
        {
            if (evt.ReturnCode == 0)
            {
                List<StoreEvent> events = evt.Response.GetEvents();
                WorldManager.Instance._UI._StoreView.PopulateDeals(events);
            }
        }
    }
}
