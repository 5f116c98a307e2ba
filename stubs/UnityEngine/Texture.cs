// Stand-in for the Unity engine: textures keep their pixels; nothing is uploaded or drawn.
namespace UnityEngine
{
    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public void SetPixels(Color[] colors) { colors.CopyTo(pixels, 0); }
        /// <summary>
        /// Empty; Unity's Apply uploads the pixels to the graphics card.
        /// </summary>
        public void Apply() { }
    }

    public enum TextureFormat { RGBA32 }
    public enum FilterMode { Bilinear }
    public enum TextureWrapMode { Clamp }
}
