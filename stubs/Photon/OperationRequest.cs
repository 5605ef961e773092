// Stand-in for ExitGames.Client.Photon.OperationRequest (Photon client library): an operation
// as it travels from peer to server; the game-server stand-in reads it.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class OperationRequest
    {
        public byte OperationCode;
        public Dictionary<byte, object> Parameters;
    }
}
