using UnityEngine;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Outlines the renderers of the object it is added to (tutorial highlights): their materials
    /// get the outline colour and width, and width 0 when the outline is removed or disabled.
    /// </summary>
    public class ModelOutline : MonoBehaviour
    {
        public Color OutlineColor = Color.white;

        public float OutlineWidth;

        private void LateUpdate()
        {
            Apply(OutlineColor, OutlineWidth);
        }

        private void OnDisable()
        {
            Apply(OutlineColor, 0f);
        }

        private void OnDestroy()
        {
            Apply(OutlineColor, 0f);
        }

        private void Apply(Color color, float width)
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                if (r == null || r.material == null)
                    continue;
                r.material.SetColor("_OutlineColor", color);
                r.material.SetFloat("_Outline", width);
            }
        }
    }
}
