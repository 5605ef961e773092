using UnityEngine;

namespace FensaRo.Garrison.Common
{
    public static class UIUtils
    {
        /// <summary>
        /// A sprite over the whole texture; null when the loaded object is not a texture.
        /// </summary>
        public static Sprite Texture2DToSprite(Object texture, Vector2 pivot, float pixelsPerUnit)
        {
            Texture2D tex = texture as Texture2D;
            if (tex == null)
                return null;
            return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), pivot, pixelsPerUnit);
        }

        /// <summary>
        /// Shows or hides a UI element, skipping the change when it is already in that state.
        /// </summary>
        public static void UIElementDisplaySwitch(GameObject element, bool display)
        {
            if (element != null && element.activeSelf != display)
                element.SetActive(display);
        }
    }
}
