namespace FensaRo.Garrison.Network
{
    /// <summary>
    /// Makes the download task for a download type.
    /// </summary>
    public interface DownloadTaskFactory
    {
        DownloadTask CreateTask(DownloadType type = DownloadType.Stream);
    }
}
