// Stand-in for DG.Tweening.DOTweenModuleUI (DOTween): the UI shortcuts fading images and moving slider values.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Fade(target, endValue, duration);
        }

        public static Tweener DOFade(this RawImage target, float endValue, float duration)
        {
            return Fade(target, endValue, duration);
        }

        private static Tweener Fade(Graphic target, float endValue, float duration)
        {
            float from = 0f;
            Tweener t = new Tweener(target, duration);
            t.begin = () => from = target.color.a;
            t.apply = p =>
            {
                Color c = target.color;
                c.a = Mathf.LerpUnclamped(from, endValue, p);
                target.color = c;
            };
            return t;
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            Tweener t = new Tweener(target, duration);
            t.begin = () => from = target.value;
            t.apply = p =>
            {
                float v = Mathf.LerpUnclamped(from, endValue, p);
                target.value = snapping ? Mathf.Round(v) : v;
            };
            return t;
        }
    }
}
