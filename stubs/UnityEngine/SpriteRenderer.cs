// Stand-in for UnityEngine.SpriteRenderer (engine): a renderer of one sprite with a tint.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
