// Stand-in for ExitGames.Client.Photon.PeerStateValue (Photon client library): the peer's
// connection state.
namespace ExitGames.Client.Photon
{
    public enum PeerStateValue : byte
    {
        Disconnected,
        Connecting,
        Connected,
    }
}
