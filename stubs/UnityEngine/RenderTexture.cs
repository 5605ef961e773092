// Stand-in for UnityEngine.RenderTexture (engine): a texture a camera would draw into.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }
}
