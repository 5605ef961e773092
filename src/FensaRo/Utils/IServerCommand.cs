/*
 * Contract for a command: a byte code, a settable byte return code, and byte-keyed request and
 * response packages.
 */
using System.Collections.Generic;

namespace FensaRo.Utils
{
    public interface IServerCommand
    {
        byte Code { get; }
        byte ReturnCode { get; set; }
        Dictionary<byte, object> ResponsePackage();
        Dictionary<byte, object> RequestPackage();
    }
}
