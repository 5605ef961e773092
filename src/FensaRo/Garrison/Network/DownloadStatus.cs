using System;

namespace FensaRo.Garrison.Network
{
    /// <summary>
    /// Outcome of a download: status 0 success, -1 cancelled, -2 failed (error says why); result
    /// holds the bytes for in-memory tasks.
    /// </summary>
    public class DownloadStatus
    {
        public int status;
        public Exception error;
        public byte[] result;
    }
}
