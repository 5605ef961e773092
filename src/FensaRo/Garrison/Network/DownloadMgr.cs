/*
 * Runs named file downloads with a cap on how many are active at once. Download creates a task
 * from the factory, or joins a task of the same name, and AddTask either starts it in downloadMap
 * or parks it in waitMap. Each Update promotes waiting tasks while there is room, then releases
 * and drops finished tasks and ticks the rest. Prepare must run before Download: until then
 * taskLimit is 0, so every task waits and UpdateWaitMap never starts one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;


namespace FensaRo.Garrison.Network
{
    /// <summary>
    /// 下载管理器
    /// </summary>
    public class DownloadMgr
    {
        /// <summary>
        /// 最大下载数
        /// </summary>
        private int taskLimit;
        /// <summary>
        /// 下载重试次数
        /// </summary>
        private int downloadRetryCount;
        /// <summary>
        /// 资源服务器地址
        /// </summary>
		private string resServer = string.Empty;

        /// <summary>
        /// 运行中下载任务
        /// </summary>
        private Dictionary<string, DownloadTask> downloadMap = new Dictionary<string, DownloadTask>();
        /// <summary>
        /// 等待中下载任务
        /// </summary>
        private Dictionary<string, DownloadTask> waitMap = new Dictionary<string, DownloadTask>();
        /// <summary>
        /// 创建下载任务的工厂
        /// </summary>
        private DownloadTaskFactory factory = new HttpDowloadTaskFactory();
        /// <summary>
        /// 服务器大版本
        /// </summary>
        private int otaVer;
        private string platform;

        /// <summary>
        /// 获取资源服务器url
        /// </summary>
        public string Server
        {
            get
            {
                return resServer;
            }
        }

        public void Start()
        {

        }


        /// <summary>
        /// A null config leaves every setting as it was; non-positive values fall back to 2
        /// concurrent tasks and 3 retries.
        /// </summary>
        public void Prepare(DownloadMgrConfig conf)
        {
            if (conf == null)
                return;

            // 最大下载数
            if (conf.task_limit > 0)
                this.taskLimit = conf.task_limit;
            else
                this.taskLimit = 2;

            // 下载重试次数
            if (conf.download_retry_count > 0)
                this.downloadRetryCount = conf.download_retry_count;
            else
                this.downloadRetryCount = 3;

            // The server URL always comes from the Android field and platform is fixed to android,
            // whatever the device.
            this.resServer = conf.android_res_server_url;

            platform = "android";

            // A config without a factory gets a fresh HTTP factory, replacing any earlier one.
            if (conf.fact != null)
                factory = conf.fact;
            else
                factory = new HttpDowloadTaskFactory();

            this.otaVer = conf.otaVer;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Shutdown()
        {
            // Only running tasks are released; waiting tasks were never started and are simply
            // dropped with the map.
            foreach (DownloadTask task in downloadMap.Values)
                task.Release();

            downloadMap.Clear();
            waitMap.Clear();
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {
            // Promotion runs first, so a task started now is checked for completion in the same
            // call.
            UpdateWaitMap();
            UpdateDownloadMap();
        }

        /// <summary>
        /// 下载一个资源
        /// </summary>
        /// <param name="name"></param>
        /// <param name="func"></param>
        public void Download(string folder, string name, DownloadFinishCallback func, int ver, string checkNum,DownloadType type = DownloadType.Stream, bool bCompressed = true)
        {
            // An empty name is ignored and func is never called.
            if (string.IsNullOrEmpty(name))
                return;

            DownloadTask task = null;

            // Requests merge by name: a second caller only adds a listener, and its folder,
            // version, checksum, type and compression are ignored.
            if (downloadMap.ContainsKey(name))
                task = downloadMap[name];
            else if (waitMap.ContainsKey(name))
                task = waitMap[name];
            else
            {
                task = factory.CreateTask(type);
                task.IsCompressed = bCompressed;
                task.CheckNum = checkNum;
                AddTask(folder, name, task, ver);
            }

            // A null func is ignored by AddListener.
            task.AddListener(func);
        }

        /// <summary>
        /// 获取下载进度
        /// </summary>
        /// <param name="name"></param>
        /// <returns>[0, 1]</returns>
        public float GetProgress(string name)
        {
            if (string.IsNullOrEmpty(name))
                return 0f;

            // Waiting and unknown names both report 0.
            if (!downloadMap.ContainsKey(name))
                return 0f;

            return downloadMap[name].Progress;
        }

        /// <summary>
        /// 更新等待队列
        /// </summary>
        private void UpdateWaitMap()
        {
            if (waitMap.Count == 0)
                return;

            List<string> removeWaits = new List<string>();

            // Tasks move in dictionary enumeration order until downloadMap is full; with a limit
            // of 2, one running and three waiting, one starts and two keep waiting.
            foreach (KeyValuePair<string, DownloadTask> kvp in waitMap)
            {
                if (downloadMap.Count >= taskLimit)
                    break;

                AddDownloadTask(kvp.Key, kvp.Value);

                removeWaits.Add(kvp.Key);
            }

            foreach (string removeWait in removeWaits)
                waitMap.Remove(removeWait);
        }
        /// <summary>
        /// 更新下载队列
        /// </summary>
        private void UpdateDownloadMap()
        {
            if (downloadMap.Count == 0)
                return;

            // Done tasks are gathered first and removed afterwards because downloadMap cannot
            // change during enumeration; removal goes by ResName, which AddTask set to the map
            // key.
            List<DownloadTask> removeTasks = new List<DownloadTask>();

            foreach (KeyValuePair<string, DownloadTask> kvp in downloadMap)
            {
                if (!kvp.Value.IsDone)
                    continue;

                removeTasks.Add(kvp.Value);
            }

            foreach (DownloadTask task in removeTasks)
            {
                task.Release();
                downloadMap.Remove(task.ResName);
            }

            // Only tasks still running get Update.
            foreach (DownloadTask task in downloadMap.Values)
                task.Update();
        }

        /// <summary>
        /// 添加一个 任务
        /// </summary>
        /// <param name="name">资源名称</param>
        /// <param name="task"></param>
        private void AddTask(string folder, string name, DownloadTask task, int ver)
        {
            task.RetryCount = downloadRetryCount;
            task.ResName = name;
            task.Folder = folder;
            task.RemoteUrl = resServer;
            task.Ver = ver;

            // With a limit of 2 and two already running, a third task goes to waitMap until
            // UpdateWaitMap finds room.
            if (downloadMap.Count < taskLimit)
                AddDownloadTask(name, task);
            else
                AddWaitTask(name, task);
        }
        /// <summary>
        /// 添加一个下载任务
        /// </summary>
        /// <param name="name"></param>
        /// <param name="task"></param>
        private void AddDownloadTask(string name, DownloadTask task)
        {
            if (downloadMap.ContainsKey(name))
                return;

            downloadMap.Add(name, task);
            task.Start();
        }
        /// <summary>
        /// 添加一个等待任务
        /// </summary>
        /// <param name="name"></param>
        /// <param name="task"></param>
        private void AddWaitTask(string name, DownloadTask task)
        {
            if (waitMap.ContainsKey(name))
                return;

            waitMap.Add(name, task);
        }

        /// <summary>
        /// Sums running tasks only, so the total falls when a finished task is removed, and waiting
        /// tasks add nothing.
        /// </summary>
        public int GetBytesRecieved()
        {
            int totalByteRecieved = 0;
            foreach (KeyValuePair<string, DownloadTask> task in downloadMap)
            {
                totalByteRecieved += task.Value.BytesRecieved;
            }
            return totalByteRecieved;
        }



    }
}
