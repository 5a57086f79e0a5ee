// Stand-in for UnityEngine.Texture2D (Unity engine): a texture that keeps its pixels as
// SetPixel/SetPixels write them (the format, mipmaps and color space only matter to a GPU).
namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        private readonly Color[] m_pixels;

        public Texture2D(int a_width, int a_height)
            : base(a_width, a_height)
        {
            m_pixels = new Color[a_width * a_height];
        }

        public Texture2D(int a_width, int a_height, TextureFormat a_textureFormat, bool a_mipChain, bool a_linear)
            : base(a_width, a_height)
        {
            m_pixels = new Color[a_width * a_height];
        }

        /// <summary>
        /// Sets one pixel; x runs along a row, y counts rows from the bottom. A coordinate past the
        /// edge repeats or clamps by the wrap mode, as the engine does.
        /// </summary>
        public void SetPixel(int a_x, int a_y, Color a_color)
        {
            m_pixels[PixelCoordinate(a_y, height) * width + PixelCoordinate(a_x, width)] = a_color;
        }

        /// <summary>Sets all pixels from a row-by-row array of (at least) width * height colors.</summary>
        public void SetPixels(Color[] a_colors)
        {
            System.Array.Copy(a_colors, m_pixels, m_pixels.Length);
        }

        /// <summary>
        /// In the engine this uploads the pixels to the graphics card; the stand-in has none, and
        /// the pixels it keeps are already the current ones.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool a_updateMipmaps)
        {
        }

        private int PixelCoordinate(int a_coordinate, int a_size)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                int wrapped = a_coordinate % a_size;
                return wrapped < 0 ? wrapped + a_size : wrapped;
            }
            return System.Math.Min(System.Math.Max(a_coordinate, 0), a_size - 1);
        }
    }
}
