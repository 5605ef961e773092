// Stand-in for the engine's loaded-scene record (engine internals) behind SceneManagement.Scene.
namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        static int lastHandle;
        public readonly string name;
        public readonly int buildIndex;
        public readonly int handle = ++lastHandle;
        public bool isAsset;

        public SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }
}
