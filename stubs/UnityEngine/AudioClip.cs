// Stand-in for UnityEngine.AudioClip (engine): a sound asset; played nowhere.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }
}
