// Stand-in for UnityEngine.Animation (engine): the legacy clip player; plays its clip for the clip's
// length of clock time (unless looping) and sends the clip's events to its GameObject on the way.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        float playTime = -1f;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying => playTime >= 0f;

        public bool Play()
        {
            if (clip == null) return false;
            playTime = 0f;
            return true;
        }
        public bool Play(string animation) => Play();
        public void Stop() => playTime = -1f;
        public void Stop(string name) => Stop();

        void Start() { if (playAutomatically && clip != null && !isPlaying) Play(); }

        void Update()
        {
            if (playTime < 0f || clip == null) return;
            float before = playTime;
            playTime += Time.deltaTime;
            foreach (AnimationEvent e in clip.events)
                if (e.time > before && e.time <= playTime || before == 0f && e.time == 0f)
                    gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
            if (playTime >= clip.length)
            {
                if (clip.isLooping || wrapMode == WrapMode.Loop) playTime = 0f; else playTime = -1f;
            }
        }
    }
}
