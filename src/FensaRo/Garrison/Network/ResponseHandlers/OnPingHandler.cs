/*
 * A ping reply with a zero return code tells the network manager a heartbeat arrived; other codes
 * are ignored without logging.
 */
using UnityEngine;

using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;

using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Network.ResponseHandlers {
    public class OnPingHandler {

        public OnPingHandler() {

        }

        public static void HandleEvent(NMOperation.Ping evt) {
            if (evt.ReturnCode == 0) {
                UnitySingleton<NetworkManager>.Instance.OnHeartBeat();

            }
        }
    }
}
