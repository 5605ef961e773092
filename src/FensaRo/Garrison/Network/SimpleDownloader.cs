/*
 * Starts a one-off in-memory WebClient download of a full URL outside the download manager and
 * returns the task so the caller can poll or release it; an empty url or a null callback returns
 * null and starts nothing.
 */
using UnityEngine;
using System.Net;

namespace FensaRo.Garrison.Network
{
    /// <summary>
    /// 使用 WebClient.DowloadDataAsync 方法加载WWW
    /// </summary>
    public class SimpleDownloader
    {
        /// <summary>
        /// 不指定相对路径；
        /// </summary>
        /// <param name="url"></param>
        /// <param name="cb"></param>
        public static HttpDownloadTask Download(string url, DownloadFinishCallback cb)
        {
            if (string.IsNullOrEmpty(url))
                return null;

            if (cb == null)
                return null;

            HttpDownloadTask task = new HttpDownloadTask();

            task.RetryCount = 3;
            task.ResName = url;
            // With RemoteUrl empty, the request URL is url itself; nothing calls Update on this
            // task, so the callback is its only report.
            task.RemoteUrl = string.Empty;
            task.AddListener(cb);
            task.Start();

            return task;
        }
    }
}
