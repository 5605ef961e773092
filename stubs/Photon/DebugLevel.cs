// Stand-in for ExitGames.Client.Photon.DebugLevel (Photon client library): the severity of a
// message the peer passes to IPhotonPeerListener.DebugReturn.
namespace ExitGames.Client.Photon
{
    public enum DebugLevel : byte
    {
        ERROR,
        WARNING,
        INFO,
    }
}
