/*
 * Supplies the Photon peer and listener bases the connectors build on. The peer carries a MasterID
 * that only subclasses or UpdateMasterID set. The listener implements every IPhotonPeerListener
 * callback as an empty virtual method and records which channel it serves, so a subclass overrides
 * only the callbacks it needs.
 */
using ExitGames.Client.Photon;

namespace FensaRo.Connectors.Client
{
    internal class NMClientPeer : PhotonPeer
    {
        public int MasterID { get; protected set; }

        public NMClientPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType) : base(listener, protocolType)
        {
        }

        public void UpdateMasterID(int mid)
        {
            MasterID = mid;
        }
    }

    internal abstract class NMListener : IPhotonPeerListener
    {
        public NMListenerType ListenerType;

        public NMListener(NMListenerType tp)
        {
            ListenerType = tp;
        }

        public virtual void DebugReturn(DebugLevel level, string message)
        {
            
        }

        public virtual void OnEvent(EventData eventData)
        {
            
        }

        public virtual void OnOperationResponse(OperationResponse operationResponse)
        {
            
        }

        public virtual void OnStatusChanged(StatusCode statusCode)
        {
            
        }
    }

    internal enum NMListenerType
    {
        /// <summary>
        /// Auth is 0, so World and Battle take 1 and 2.
        /// </summary>
        Auth = 0,
        World,
        Battle,
    }
}
