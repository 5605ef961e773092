/*
 * Photon peer for the world server that holds the connector and its configuration, so it can sign
 * in by itself once the connection opens.
 */
using ExitGames.Client.Photon;
using FensaRo.Connectors.Client;
using FensaRo.LanvoFen;
using FensaRo.Utils;

namespace FensaRo.Connectors.World
{
    internal class NMWorldClient : NMClientPeer
    {
        public NMConnectorConfig Config { get; protected set; }
        public NMConnector connector { get; protected set; }

        public NMWorldClient(NMConnector conn, NMConnectorConfig cfg, IPhotonPeerListener listener, ConnectionProtocol protocolType) :
            base(listener, protocolType)
        {
            MasterID = cfg.MasterID;
            connector = conn;
            Config = cfg;
        }

        /// <summary>
        /// Called by the world listener on StatusCode.Connect. MasterID is re-read from the
        /// connector because Connect may have replaced the configured id with the one from a
        /// Facebook sign-in. The request is sent reliably with the verify token.
        /// </summary>
        public void WorldLogin()
        {
            NMServerCommand<FensaRo.LanvoFen.WorldLogin.EventRequest, FensaRo.LanvoFen.WorldLogin.EventResponse> cmd = NMServerCommand<FensaRo.LanvoFen.WorldLogin.EventRequest, FensaRo.LanvoFen.WorldLogin.EventResponse>.CreateCommand<FensaRo.LanvoFen.WorldLogin>();
            MasterID = connector.MasterID;
            cmd.Request.MasterID = connector.MasterID;
            cmd.Request.Token = connector.VerifyToken;
            OpCustom(cmd.Code, cmd.RequestPackage(), true);
        }
    }
}
