using UnityEngine;

namespace FensaRo.Garrison.VisualEffect
{
    /// <summary>
    /// Fades a troop's renderers from their own colour to _color over FadeTime seconds and holds
    /// it there until Finish, which restores them.
    /// </summary>
    public class TroopFadeoutEffect : MaterialEffect
    {
        public Color _color = new Color(1f, 1f, 1f, 0f);

        public float FadeTime = 0.5f;

        private float fadeElapsed;

        public override void Play()
        {
            fadeElapsed = 0f;
            base.Play();
        }

        protected override void Update()
        {
            base.Update();
            if (!IsPlaying)
                return;
            fadeElapsed += Time.deltaTime;
            float t = FadeTime > 0f ? Mathf.Clamp01(fadeElapsed / FadeTime) : 1f;
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null)
                    renderers[i].material.color = Color.Lerp(originalColors[i], _color, t);
            }
        }
    }
}
