// Stand-in for ExitGames.Client.Photon.OperationResponse (Photon client library): the server's
// answer to an operation (or one it sends unasked).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;

        public object this[byte parameterCode]
        {
            get
            {
                object value;
                return Parameters != null && Parameters.TryGetValue(parameterCode, out value) ? value : null;
            }
            set
            {
                if (Parameters == null)
                    Parameters = new Dictionary<byte, object>();
                Parameters[parameterCode] = value;
            }
        }
    }
}
