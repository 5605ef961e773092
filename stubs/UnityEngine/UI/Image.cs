// Stand-in for UnityEngine.UI.Image (engine): a sprite with its fill amount and colour; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        private float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        // Sprite pixels per canvas unit: the canvas reference is 100 pixels per unit.
        public float pixelsPerUnit
        {
            get { return sprite == null ? 1f : sprite.pixelsPerUnit / 100f; }
        }

        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height) / pixelsPerUnit;
            }
        }
    }
}
