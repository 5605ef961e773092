// Stand-in for UnityEngine.Networking.DownloadHandlerBuffer (engine): keeps the body in memory.
namespace UnityEngine.Networking
{
    public class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
