// Stand-in for Unity's UnityEngine.Texture2D (with TextureFormat): pixels kept in memory, rows bottom-up.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            base.width = width;
            base.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// The format, mip chain and linear arguments are ignored here.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height)
        {
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates always clamp here, while Unity clamps or repeats them
            // according to the texture's wrap mode.
            x = Math.Clamp(x, 0, width - 1);
            y = Math.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        public void LoadRawTextureData(byte[] data)
        {
            if (data.Length < pixels.Length * 4)
            {
                throw new ArgumentException("Not enough data provided (will result in overread).");
            }
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
            }
        }

        public void Apply()
        {
        }
    }
}
