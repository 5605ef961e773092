// Stand-in for the engine's web transport (engine internals) behind WWW and UnityWebRequest: a real
// HTTP request through HttpClient, or a file:// read, finishing on a worker thread; callers poll.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class WebFetch
    {
        /// <summary>
        /// Requests here give up after 60 seconds, whereas UnityWebRequest's default timeout of
        /// zero sets no limit of its own.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public readonly string url;
        volatile bool done;
        long received, expected = -1;
        public byte[] data = new byte[0];
        public long statusCode;
        public string error;
        public bool networkError;

        public WebFetch(string url, string method = "GET", byte[] body = null)
        {
            this.url = url;
            Task.Run(() => Run(method, body));
        }

        public bool isDone => done;
        public long downloadedBytes => System.Threading.Interlocked.Read(ref received);
        public float progress => done ? 1f : expected > 0 ? (float)downloadedBytes / expected : 0f;

        async Task Run(string method, byte[] body)
        {
            try
            {
                Uri uri = Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u : new Uri(Path.GetFullPath(url));
                if (uri.IsFile)
                {
                    if (!File.Exists(uri.LocalPath)) { Fail("Cannot connect to destination host: file not found " + uri.LocalPath, true); return; }
                    data = File.ReadAllBytes(uri.LocalPath);
                    received = data.Length;
                    statusCode = 200;
                }
                else
                {
                    using HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), uri);
                    if (body != null) req.Content = new ByteArrayContent(body);
                    using HttpResponseMessage resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead);
                    statusCode = (long)resp.StatusCode;
                    expected = resp.Content.Headers.ContentLength ?? -1;
                    using Stream s = await resp.Content.ReadAsStreamAsync();
                    MemoryStream ms = new MemoryStream();
                    byte[] buf = new byte[81920];
                    int n;
                    while ((n = await s.ReadAsync(buf, 0, buf.Length)) > 0)
                    {
                        ms.Write(buf, 0, n);
                        System.Threading.Interlocked.Add(ref received, n);
                    }
                    data = ms.ToArray();
                    if (statusCode >= 400) error = "HTTP/1.1 " + statusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is IOException || e is UriFormatException || e is UnauthorizedAccessException || e is NotSupportedException)
            {
                Fail("Cannot connect to destination host: " + e.Message, true);
            }
            done = true;
        }

        void Fail(string message, bool network)
        {
            error = message;
            networkError = network;
        }
    }
}
