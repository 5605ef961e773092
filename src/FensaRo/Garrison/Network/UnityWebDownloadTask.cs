/*
 * Downloads a whole file into memory with UnityWebRequest, inside a coroutine run on
 * NetworkManager.Instance. Start launches Download, which polls the request once per frame for
 * progress and byte count. A network or HTTP error, or a SHA-1 mismatch with CheckNum when it is
 * set, goes to TriggerError, which starts a fresh attempt until RetryCount extra tries are spent
 * and then reports -2; success reports 0 with the bytes.
 */
using System;
using System.Collections;
using FensaRo.Garrison.Common;
using Ionic.Zlib;
using UnityEngine;
using UnityEngine.Networking;

namespace FensaRo.Garrison.Network
{
    /// <summary>
    /// Http 一次性读入内存下载类型；
    /// </summary>
    public class UnityWebDownloadTask : DownloadTask
    {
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
        /// 动态启动的Coroutine
        /// </summary>
        private Coroutine coroutine;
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
            // Needs NetworkManager.Instance to exist; the handle is kept so Release and
            // TriggerError can stop the coroutine.
            coroutine = NetworkManager.Instance.StartCoroutine(Download());
        }

        private IEnumerator Download()
        {
            using (UnityWebRequest webRequest = UnityWebRequest.Get(donwloadUri))
            {
                webRequest.SendWebRequest();
                while (!webRequest.isDone)
                {
                    // 实时更新下载进度
                    progress = webRequest.downloadProgress;
                    // Convert.ToInt32 throws OverflowException once downloadedBytes exceeds
                    // int.MaxValue.
                    BytesRecieved = Convert.ToInt32(webRequest.downloadedBytes);
                    // One poll per frame, at end of frame.
                    yield return (new WaitForEndOfFrame());
                }

                // 是否出错
                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    TriggerError(webRequest.error); 
                } else {
                    // 更新下载字节数
                    BytesRecieved = Convert.ToInt32(webRequest.downloadedBytes);
                    // 下载完成
                    OnCompleted(webRequest.downloadHandler.data);
                }
            }
            yield return (new WaitForEndOfFrame());
        }

        /// <summary>
        /// 供外部调用，这个任务释放资源吧；
        /// </summary>
        public override void Release()
        {
            // Stopping the coroutine fires no finish event, so a released task neither reports nor
            // becomes done.
            if (null != coroutine && null != NetworkManager.Instance)
            {
                NetworkManager.Instance.StopCoroutine(coroutine);
            }
        }

        /// <summary>
        /// 下载完毕的处理
        /// </summary>
        /// <param name="data"></param>
        private void OnCompleted(byte[] data)
        {
            string localHashCode = FensaRo.Utils.NMCompress.ComputeSHA1(data);
            // With no CheckNum, any data is accepted.
            if (string.IsNullOrEmpty(CheckNum) || localHashCode == CheckNum)
            {
                DownloadStatus st = new DownloadStatus();
                    st.status = 0;
                    st.result = data;
                    FireFinishEvent(st);
                    finished = true;
            } else {
                    TriggerError("hash code error");
                }
        }

        private void TriggerError(string e)
        {
            if (retry < RetryCount)
            {
                retry++;
                // cancle existed coroutine
                Coroutine preCoroutine = NetworkManager.Instance.StartCoroutine(Download());
                if (null != coroutine)
                {
                    NetworkManager.Instance.StopCoroutine(coroutine);
                }
                coroutine = preCoroutine;
            }
            else
            {
                DownloadStatus st = new DownloadStatus();
                st.status = -2;
                st.error = new DownloadException("Http Download Task Exception", new Exception(e));
                FireFinishEvent(st);
                finished = true;
            }
        }

        private Uri donwloadUri
        {
            get
            {
                // As in HttpDownloadTask, RemoteUrl and ResName are concatenated and the URL is
                // logged on each attempt.
                string downloadUrl = RemoteUrl + ResName;
                UnityEngine.Debug.Log("download url: " + downloadUrl);
                return new Uri(downloadUrl);
            }
        }
    }
}
