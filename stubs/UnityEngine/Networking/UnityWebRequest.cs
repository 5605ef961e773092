// Stand-in for UnityEngine.Networking.UnityWebRequest (engine): real HTTP (or file://) sent by
// SendWebRequest; the returned operation is done when the reply is in.
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        WebFetch fetch;
        UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url, string method = "GET") { this.url = url; this.method = method; downloadHandler = new DownloadHandlerBuffer(); }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Get(Uri uri) => new UnityWebRequest(uri.AbsoluteUri, "GET");

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone => fetch != null && fetch.isDone;
        public bool isNetworkError => isDone && fetch.networkError;
        public bool isHttpError => isDone && !fetch.networkError && fetch.statusCode >= 400;
        public string error => isDone ? fetch.error : null;
        public float downloadProgress => fetch == null ? 0f : fetch.progress;
        public ulong downloadedBytes => fetch == null ? 0UL : (ulong)fetch.downloadedBytes;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Here a second call returns the first operation, while Unity throws
            // InvalidOperationException when a request is sent again.
            if (operation != null) return operation;
            fetch = new WebFetch(url, method);
            operation = new UnityWebRequestAsyncOperation(this);
            downloadHandler?.Attach(fetch);
            return operation;
        }

        /// <summary>
        /// The body is empty here, while Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}
