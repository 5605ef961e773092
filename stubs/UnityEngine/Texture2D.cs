// Stand-in for UnityEngine.Texture2D (engine): a pixel grid kept in memory; LoadImage keeps the
// encoded bytes (no decoding), EncodeToPNG hands them back.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Color[] pixels;
        byte[] encoded;

        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { format = textureFormat; }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = pixels[(y + j) * width + x + i];
            return block;
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// Width, height and pixels stay unchanged because nothing is decoded, unlike Unity, which
        /// decodes the image and resizes the texture to it.
        /// </summary>
        public bool LoadImage(byte[] data) { encoded = data; return data != null && data.Length > 0; }
    }
}
