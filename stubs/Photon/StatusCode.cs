// Stand-in for ExitGames.Client.Photon.StatusCode (Photon client library): the connection
// statuses the peer reports through IPhotonPeerListener.OnStatusChanged.
namespace ExitGames.Client.Photon
{
    public enum StatusCode
    {
        Connect,
        Disconnect,
    }
}
