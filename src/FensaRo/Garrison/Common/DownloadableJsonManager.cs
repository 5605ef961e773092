using System.Collections.Generic;
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// The known data tables and the list of those the server asked to download. IsFinished is
    /// set once that list is complete; Delay is how often a waiting caller looks again.
    /// </summary>
    public class DownloadableJsonManager
    {
        private readonly Dictionary<string, DownloadableJson> known = new Dictionary<string, DownloadableJson>();

        public List<DownloadableJson> DownloadList = new List<DownloadableJson>();
        public bool IsFinished;
        public float Delay = 0.1f;

        public void AddJson(string name, string url)
        {
            known[name] = new DownloadableJson(name, url);
        }

        /// <summary>
        /// Queues a known table for download; an unknown name is logged and skipped.
        /// </summary>
        public void AddDownloadFile(string name)
        {
            DownloadableJson json;
            if (!known.TryGetValue(name, out json))
            {
                Debug.LogErrorFormat("unknown data table to download: {0}", name);
                return;
            }
            if (!DownloadList.Contains(json))
            {
                DownloadList.Add(json);
            }
        }
    }
}
