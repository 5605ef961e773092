/*
 * Tints a set of renderers with one colour during a skill effect. Each renderer's material colour
 * is saved first and written back on Finish, or when Play is called again with new targets. The
 * saved colours sit in an array parallel to renderers, so the two always have the same length;
 * Restore empties both.
 */
using UnityEngine;

namespace FensaRo.Garrison.VisualEffect
{
    /// <summary>
    /// Tints the given renderers while it plays and gives them their own colours back when it
    /// finishes. It leaves its own object alone.
    /// </summary>
    public class MaterialEffect : SkillEffect
    {
        public Color effectColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        protected Renderer[] renderers = new Renderer[0];

        protected Color[] originalColors = new Color[0];

        protected override bool OwnsObject { get { return false; } }

        public void Play(Renderer[] targets)
        {
            // Restoring first means a second Play records the real colours, not the tint left by
            // the first.
            Restore();
            renderers = targets != null ? targets : new Renderer[0];
            originalColors = new Color[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                // Null entries keep a default colour slot so the indexes of both arrays still line
                // up.
                if (renderers[i] != null)
                    originalColors[i] = renderers[i].material.color;
            }
            Play();
            ApplyColor(effectColor);
        }

        public override void Finish()
        {
            Restore();
            base.Finish();
        }

        protected void ApplyColor(Color color)
        {
            foreach (Renderer r in renderers)
            {
                if (r != null)
                    r.material.color = color;
            }
        }

        private void Restore()
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null)
                    renderers[i].material.color = originalColors[i];
            }
            renderers = new Renderer[0];
            originalColors = new Color[0];
        }
    }
}
