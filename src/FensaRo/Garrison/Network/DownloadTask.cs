/*
 * Base for one download: the owner fills in the URL, name, folder, version, checksum, compression
 * and retry settings, calls Start, then polls IsDone and Progress and calls Update and Release.
 * Subclasses signal the end through FireFinishEvent, which passes ResName and a status to every
 * registered listener. Until overridden, IsDone stays false and Progress stays 0.
 */
using System;
using UnityEngine;

namespace FensaRo.Garrison.Network
{
    /// <summary>
    /// dowload类型定义
    /// 下载任务抽象类；
    /// 支持WebClient
    /// 支持HttpWebReqeust Nonstream
    /// </summary>
    public abstract class DownloadTask
    {
        /// <summary>
        /// 重试的次数；
        /// </summary>
        public int RetryCount { get; set; }

        /// <summary>
        /// 资源的url地址；
        /// </summary>
        public string RemoteUrl { get; set; }

        /// <summary>
        /// 资源在下载服务器上的名字
        /// </summary>
        public string ResName { get; set; }

        public int Ver { get; set; }

        public string Folder { get; set; }

        public bool IsCompressed { get; set; }

        public string CheckNum { get; set; }

        /// <summary>
        /// 完成事件；
        /// </summary>
        protected event DownloadFinishCallback finishEvent;

        public virtual float Progress
        {
            get
            {
                return 0f;
            }
        }

        public int BytesRecieved { get; protected set; }

        /// <summary>
        /// 下载是否完毕 不区分成功失败
        /// </summary>
        public virtual bool IsDone
        {
            get
            {
                return false;
            }
        }


        protected DownloadTask()
        {
        }

        /// <summary>
        /// 增加一个等待下载完成的callback;
        /// 预留注册该任务完成时需要通知的外部callback；
        /// </summary>
        /// <param name="cb"></param>
        public void AddListener(DownloadFinishCallback cb)
        {
            // A null callback is ignored; adding the same callback twice makes it fire twice.
            if (cb == null)
                return;

            finishEvent += cb;
        }

        /// <summary>
        /// 移除一个外部callback；
        /// </summary>
        /// <param name="cb"></param>
        public void RemoveListener(DownloadFinishCallback cb)
        {
            if (cb == null)
                return;

            // Removes one registration of cb; a callback that was never added changes nothing.
            finishEvent -= cb;
        }

        public virtual void Start()
        { }

        public virtual void Release()
        {
        }

        public virtual void Update()
        { }

        /// <summary>
        /// Does nothing when no listener is registered.
        /// </summary>
        protected void FireFinishEvent( DownloadStatus st)
        {
            if (finishEvent != null)
                finishEvent(ResName, st);
        }

    }
}
