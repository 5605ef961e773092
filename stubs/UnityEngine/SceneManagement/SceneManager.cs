// Stand-in for UnityEngine.SceneManagement.SceneManager (engine): scenes are built by code the start
// registers under the scene's name (RegisterBuilder); a load runs at the start of the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly List<string> order = new List<string>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>Registers the code that creates a scene's root objects; the build index is the registration order.</summary>
        public static void RegisterBuilder(string sceneName, Action builder)
        {
            if (!builders.ContainsKey(sceneName)) order.Add(sceneName);
            builders[sceneName] = builder;
        }

        internal static int BuildIndexOf(string name) => order.IndexOf(name);

        public static Scene GetActiveScene() => new Scene(EngineLoop.activeScene);

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            if (!builders.TryGetValue(sceneName, out Action builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            EngineLoop.QueueSceneLoad(sceneName, mode, builder, op);
            return op;
        }
    }
}
