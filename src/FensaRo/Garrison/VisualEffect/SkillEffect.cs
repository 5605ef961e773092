using UnityEngine;

namespace FensaRo.Garrison.VisualEffect
{
    /// <summary>
    /// A visual effect object: Play shows it, Finish ends it. With a duration above zero it
    /// finishes by itself after that many seconds.
    /// </summary>
    public class SkillEffect : MonoBehaviour
    {
        public float duration;

        private float elapsed;

        public bool IsPlaying { get; private set; }

        /// <summary>
        /// Whether the effect's own object is shown by Play and hidden by Finish.
        /// </summary>
        protected virtual bool OwnsObject { get { return true; } }

        public virtual void Play()
        {
            elapsed = 0f;
            IsPlaying = true;
            if (OwnsObject)
                gameObject.SetActive(true);
        }

        public virtual void Finish()
        {
            IsPlaying = false;
            if (OwnsObject && this != null)
                gameObject.SetActive(false);
        }

        protected virtual void Update()
        {
            if (!IsPlaying || duration <= 0f)
                return;
            elapsed += Time.deltaTime;
            if (elapsed >= duration)
                Finish();
        }
    }
}
