// Stand-in for DG.Tweening.ShortcutExtensions (DOTween): the camera shake and transform scale shortcuts.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Jumps to a new random offset up to strength (shrinking over time with fadeOut) vibrato
        // times a second, and ends back at the start position.
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Transform tr = target.transform;
            Vector3 origin = Vector3.zero;
            Vector3 offset = Vector3.zero;
            int step = -1;
            Tweener t = new Tweener(target, duration);
            t.ease = Ease.Linear;
            t.begin = () => origin = tr.localPosition;
            t.apply = p =>
            {
                if (p >= 1f)
                {
                    tr.localPosition = origin;
                    return;
                }
                int now = (int)(p * duration * vibrato);
                if (now != step)
                {
                    step = now;
                    offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f).normalized * strength * (fadeOut ? 1f - p : 1f);
                }
                tr.localPosition = origin + offset;
            };
            return t;
        }

        // Scales the transform from its scale at the start to endValue.
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            Tweener t = new Tweener(target, duration);
            t.begin = () => from = target.localScale;
            t.apply = p => target.localScale = Vector3.LerpUnclamped(from, endValue, p);
            return t;
        }
    }
}
