// Stand-in for UnityEngine.ParticleSystem (engine): emits nothing; keeps its main settings and
// whether it plays (for duration of clock time unless looping).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public sealed class MainModule
        {
            public float duration { get; set; } = 5f;
            public bool loop { get; set; } = true;
            public bool playOnAwake { get; set; } = true;
        }

        readonly MainModule m_Main = new MainModule();
        /// <summary>
        /// The system starts stopped even when playOnAwake is true, while Unity starts such a
        /// system playing by itself.
        /// </summary>
        float startedAt = -1f;

        public MainModule main => m_Main;
        public bool isPlaying => startedAt >= 0f && (m_Main.loop || Time.time - startedAt < m_Main.duration);
        public bool isStopped => !isPlaying;

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            startedAt = Time.time;
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            startedAt = -1f;
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false);
        }
        public void Clear() { }
    }
}
