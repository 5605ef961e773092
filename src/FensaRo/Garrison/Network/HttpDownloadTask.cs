/*
 * Downloads a whole file into memory with WebClient and hands the bytes to listeners through the
 * finish event. Start wires the completion and progress handlers and begins the request.
 * OnCompleted reports -1 for a cancel and 0 with the data on success, and passes failures to
 * TriggerError, which repeats the same request until RetryCount extra attempts are used and then
 * reports -2.
 */
using System;
using System.Net;
using UnityEngine;

namespace FensaRo.Garrison.Network
{
    /// <summary>
    /// Http 一次性读入内存下载类型；
    /// </summary>
    public class HttpDownloadTask : DownloadTask
    {
        /// <summary>
        /// Attempts made after the first; reset by Start.
        /// </summary>
        private int retry;

        /// <summary>
        /// 下载任务是否完成
        /// </summary>
        private bool finished;

        /// <summary>
        /// 下载进度
        /// </summary>
        private float progress;

        /// <summary>
        /// 下载器；
        /// </summary>
        private WebClient client = new WebClient();

        /// <summary>
        /// 任务是否完成；
        /// </summary>
        public override bool IsDone
        {
            get
            {
                return finished;
            }
        }

        /// <summary>
        /// 下载进度
        /// </summary>
        public override float Progress
        {
            get
            {
                return progress;
            }
        }

        /// <summary>
        /// 供外部调用，这个任务开始执行
        /// </summary>
        public override void Start()
        {
            retry = 0;
            client.DownloadDataCompleted += new DownloadDataCompletedEventHandler(OnCompleted);
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(OnProgress);
            client.DownloadDataAsync(donwloadUri);
        }
        /// <summary>
        /// 供外部调用，这个任务释放资源吧；
        /// </summary>
        public override void Release()
        {
            // CancelAsync makes WebClient raise the completed event with Cancelled set, so an
            // active download ends in OnCompleted with status -1.
            client.CancelAsync();
        }

        /// <summary>
        /// 下载完毕的处理
        /// </summary>
        private void OnCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                DownloadStatus st = new DownloadStatus();
                st.status = -1;
                FireFinishEvent(st);

                finished = true;
            }
            else if (e.Error != null)
            {
                TriggerError(e);
            }
            else
            {
                // The SHA-1 of the data is compared only when CheckNum is set; a mismatch is
                // retried like a network error.
                string checkNum = FensaRo.Utils.NMCompress.ComputeSHA1(e.Result);
                if (!string.IsNullOrEmpty(CheckNum))
                {
                    if (checkNum != CheckNum)
                    {
                        TriggerError(e);
                        return;
                    }
                }
                DownloadStatus st = new DownloadStatus();
                st.status = 0;
                st.result = e.Result;
                FireFinishEvent(st);
                finished = true;
            }
        }
        private void TriggerError(DownloadDataCompletedEventArgs e)
        {
            // RetryCount 3 allows four requests in all before -2 is reported. After a checksum
            // mismatch e.Error is null, so the wrapped inner error is null too.
            if (retry < RetryCount)
            {
                retry++;
                client.DownloadDataAsync(donwloadUri);
            }
            else
            {
                DownloadStatus st = new DownloadStatus();
                st.status = -2;
                st.error = new DownloadException("Http Download Task Exception", e.Error);
                FireFinishEvent(st);
                finished = true;
            }
        }

        /// <summary>
        /// 下载进度处理
        /// </summary>
        private void OnProgress(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage 57 gives 0.57; the byte count is cast to int.
            progress = (float)e.ProgressPercentage / 100f;
            BytesRecieved = (int)e.BytesReceived;
        }

        private Uri donwloadUri
        {
            get
            {
                // Plain concatenation, so RemoteUrl must end where ResName begins, or be empty
                // with ResName a full URL, as SimpleDownloader does; the URL is rebuilt and logged
                // on every attempt.
                string downloadUrl = RemoteUrl + ResName;
                UnityEngine.Debug.Log("download url: " + downloadUrl);
                return new Uri(downloadUrl);
            }
        }

    }
}
