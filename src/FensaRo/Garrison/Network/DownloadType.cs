namespace FensaRo.Garrison.Network
{
    /// <summary>
    /// Which download task carries a file (HttpDowloadTaskFactory).
    /// </summary>
    public enum DownloadType
    {
        NonStream,
        Stream,
        UnityWeb
    }
}
