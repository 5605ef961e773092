// Stand-in for UnityEngine.AudioSource (engine): plays nothing; keeps its settings and whether it
// plays (for the clip's length of clock time unless looping).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        float startedAt = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => startedAt >= 0f && (loop || clip == null || Time.time - startedAt < clip.length);

        public void Play() => startedAt = Time.time;
        public void Stop() => startedAt = -1f;
        public void Pause() => startedAt = -1f;
    }
}
