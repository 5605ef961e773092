/*
 * Routes the world peer's Photon callbacks to the owning connector, starting the sign-in on
 * connect and sending the login reply to OnWorldLogin.
 */
using ExitGames.Client.Photon;
using FensaRo.Connectors.Client;
using FensaRo.Utils;

namespace FensaRo.Connectors.World
{
    internal class NMWorldListener : NMListener
    {
        public NMWorldClient Owner;

        public NMWorldListener() : base(NMListenerType.World)
        {

        }
        #region IPhotonPeerListener
        public override void DebugReturn(DebugLevel level, string message)
        {
            NMConnector.WriteLine("NMWorldListener DebugReturn " + message);
        }

        public override void OnEvent(EventData eventData)
        {
            // Events are flagged as world traffic and not game traffic.
            Owner.connector.InternalOnEvents(NMListenerType.World, eventData.Code, eventData.Parameters, true, false);
        }

        public override void OnOperationResponse(OperationResponse operationResponse)
        {
            // Code 2 is the login reply: it is rebuilt into a WorldLogin command from the return
            // code and parameters and goes straight to OnWorldLogin, bypassing the filter in
            // InternalOnOperationResponse that drops code 2. Every other code is forwarded only
            // when Owner and its connector are set.
            switch(operationResponse.OperationCode)
            {
                default:
                    if (null != Owner && null != Owner.connector)
                    {
                        Owner.connector.InternalOnOperationResponse(NMListenerType.World, operationResponse);
                    }
                    break;
                case 2:
                    FensaRo.LanvoFen.WorldLogin login = NMServerCommand<FensaRo.LanvoFen.WorldLogin.EventRequest, FensaRo.LanvoFen.WorldLogin.EventResponse>.CreateCommand<FensaRo.LanvoFen.WorldLogin>((byte)operationResponse.ReturnCode, operationResponse.Parameters);
                    Owner.connector.OnWorldLogin(login);
                    break;
            }
        }

        public override void OnStatusChanged(StatusCode statusCode)
        {
            switch(statusCode)
            {
                // A successful connect starts the world login; every other status marks the
                // connector NotAuthorized before it is forwarded to the subclass.
                case StatusCode.Connect:
                    Owner.WorldLogin();
                    break;
                default:
                    NMConnector.WriteLine("status: " + statusCode);
                    if (null != Owner && null != Owner.connector)
                    {
                        Owner.connector.WorldState = NMConnectionStats.NotAuthorized;
                        Owner.connector.OnStatusChanged(statusCode);
                    }
                    break;
            }
        }
        #endregion
    }
}
