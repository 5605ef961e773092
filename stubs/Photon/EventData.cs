// Stand-in for ExitGames.Client.Photon.EventData (Photon client library): an event the server
// pushes to the peer.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;

        public object this[byte key]
        {
            get
            {
                object value;
                return Parameters != null && Parameters.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                if (Parameters == null)
                    Parameters = new Dictionary<byte, object>();
                Parameters[key] = value;
            }
        }
    }
}
