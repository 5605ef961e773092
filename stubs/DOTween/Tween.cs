// Stand-in for DG.Tweening.Tween (DOTween): a timed change run by the engine stand-in's frames; it
// ends at its target, then calls its completion callback.
using System;

namespace DG.Tweening
{
    public class Tween
    {
        internal object target;
        internal float duration;
        internal bool ignoreTimeScale;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Action<float> apply;
        internal bool active = true;
        private bool started;
        private float elapsed;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTweenComponent.Add(this);
        }

        public void Complete()
        {
            if (!active)
            {
                return;
            }
            Begin();
            apply?.Invoke(1f);
            active = false;
            onComplete?.Invoke();
        }

        private void Begin()
        {
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
        }

        internal void Advance(float deltaTime)
        {
            if (!active)
            {
                return;
            }
            if (target is UnityEngine.Object o && o == null)
            {
                active = false;
                return;
            }
            Begin();
            elapsed += deltaTime;
            if (elapsed >= duration)
            {
                Complete();
                return;
            }
            float t = elapsed / duration;
            // Any ease other than Linear is run as OutQuad in this stub, unlike DOTween, which
            // applies the chosen easing curve.
            apply?.Invoke(ease == Ease.Linear ? t : 1f - (1f - t) * (1f - t));
        }
    }
}
