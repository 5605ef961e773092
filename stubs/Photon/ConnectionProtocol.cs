// Stand-in for ExitGames.Client.Photon.ConnectionProtocol (Photon client library): the
// transport a peer uses; only TCP is carried.
namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte
    {
        Tcp,
    }
}
