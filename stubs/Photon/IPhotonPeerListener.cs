// Stand-in for ExitGames.Client.Photon.IPhotonPeerListener (Photon client library): the
// callbacks a PhotonPeer calls from Service().
namespace ExitGames.Client.Photon
{
    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData eventData);
    }
}
