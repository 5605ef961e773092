// Stand-in for UnityEngine.Networking.DownloadHandler (engine): the received body.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        WebFetch fetch;
        internal void Attach(WebFetch f) => fetch = f;

        public bool isDone => fetch != null && fetch.isDone;
        public byte[] data => isDone ? fetch.data : null;
        public string text => isDone ? Encoding.UTF8.GetString(fetch.data) : null;
    }
}
