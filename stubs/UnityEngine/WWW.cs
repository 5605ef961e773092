// Stand-in for UnityEngine.WWW (engine): a GET (or file:// read) started on creation; a coroutine
// yielding it resumes when the request is done.
using System;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebFetch fetch;
        Texture2D m_Texture;

        public WWW(string url) { fetch = new WebFetch(url); }

        public string url => fetch.url;
        public bool isDone => fetch.isDone;
        public float progress => fetch.progress;
        public override bool keepWaiting => !fetch.isDone;
        public string error => fetch.isDone ? (fetch.networkError ? fetch.error : fetch.error?.Replace("HTTP/1.1 ", "")) : null;
        public byte[] bytes => fetch.isDone ? fetch.data : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public Texture2D texture
        {
            get
            {
                if (!fetch.isDone || fetch.error != null) return null;
                if (m_Texture == null) { m_Texture = new Texture2D(2, 2); m_Texture.LoadImage(fetch.data); }
                return m_Texture;
            }
        }

        public void Dispose() { }
    }
}
