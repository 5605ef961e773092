// Stand-in for UnityEngine.Application (engine): the player's paths, platform and quit; the start
// sets persistentDataPath and streamingAssetsPath.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string persistent = Path.GetFullPath("persistent");

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistent); return persistent; }
            set => persistent = Path.GetFullPath(value);
        }
        /// <summary>Defaults to the repository's StreamingAssets, found above the working or program folder.</summary>
        public static string streamingAssetsPath { get; set; } = FindStreamingAssets();

        static string FindStreamingAssets()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "StreamingAssets")))
                        return Path.Combine(d.FullName, "StreamingAssets");
            return Path.GetFullPath("StreamingAssets");
        }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.example.garrison";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static event Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
            EngineLoop.Quit();
        }
        /// <summary>
        /// The exit code is ignored here; Unity passes it to the operating system when a standalone
        /// player quits.
        /// </summary>
        public static void Quit(int exitCode) => Quit();

        /// <summary>
        /// Only logs the URL in this stub; Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }
}
