/*
 * Maps a DownloadType to a task: NonStream to the in-memory WebClient task, Stream to the
 * streaming file task, UnityWeb to the UnityWebRequest task, and any other value to the streaming
 * task.
 */
namespace FensaRo.Garrison.Network
{
    /// <summary>
    /// 按下载类型创建 Http 下载任务
    /// </summary>
    public class HttpDowloadTaskFactory : DownloadTaskFactory
    {
        public DownloadTask CreateTask(DownloadType type = DownloadType.Stream)
        {
            switch (type)
            {
                case DownloadType.NonStream:
                    return new HttpDownloadTask();
                case DownloadType.Stream:
                    return new HttpStreamDownloadTask();
                case DownloadType.UnityWeb:
                    return new UnityWebDownloadTask();
                default:
                    return new HttpStreamDownloadTask();
            }
        }
    }
}
