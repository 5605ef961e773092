namespace FensaRo.Garrison.Network
{
    /// <summary>
    /// Called when a download task ends, with the resource name and the outcome.
    /// </summary>
    public delegate void DownloadFinishCallback(string name, DownloadStatus status);
}
