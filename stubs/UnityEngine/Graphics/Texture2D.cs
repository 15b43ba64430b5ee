// Stand-in for UnityEngine.Texture2D: real pixels (row 0 at the bottom, as in Unity), images decoded
// through StbImageSharp and PNG encoded through StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;
using ReadComponents = StbImageSharp.ColorComponents;
using WriteComponents = StbImageWriteSharp.ColorComponents;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture2D : Texture
    {
        int w, h;
        Color32[] pixels;

        Texture2D() : this(2, 2) => Fill(new Color32(255, 255, 255, 255));

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        /// <summary>
        /// mipChain and linear are ignored here, so there is one pixel level; Unity builds mipmap
        /// levels when mipChain is true and treats the data as linear when linear is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Texture dimensions must be positive: " + width + "x" + height);
            format = textureFormat;
            Allocate(width, height);
        }

        public override int width => w;
        public override int height => h;
        public TextureFormat format { get; private set; }
        bool HasAlpha => format != TextureFormat.RGB24;

        void Allocate(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color32[w * h];
            if (!HasAlpha) Fill(new Color32(0, 0, 0, 255));
        }

        void Fill(Color32 c) => Array.Fill(pixels, c);

        // Coordinates outside the texture are clamped or repeated by the wrap mode, as GetPixel/SetPixel do in Unity.
        int Index(int x, int y) => Wrap(y, h) * w + Wrap(x, w);

        int Wrap(int v, int size)
        {
            switch (wrapMode)
            {
                case TextureWrapMode.Clamp:
                    return Math.Clamp(v, 0, size - 1);
                case TextureWrapMode.Mirror:
                    int m = ((v % (2 * size)) + 2 * size) % (2 * size);
                    return m < size ? m : 2 * size - 1 - m;
                case TextureWrapMode.MirrorOnce:
                    return Math.Clamp(v < 0 ? -v - 1 : v, 0, size - 1);
                default:
                    return ((v % size) + size) % size;
            }
        }

        Color32 Stored(Color32 c) => HasAlpha ? c : new Color32(c.r, c.g, c.b, 255);

        public Color GetPixel(int x, int y) => pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = Stored(color);

        public void SetPixels(Color[] colors)
        {
            if (colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(colors[i]);
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(colors[i]);
        }

        /// <summary>
        /// Does nothing here, so makeNoLongerReadable has no effect and the pixels stay readable;
        /// Unity uploads the pixels to the GPU and, with makeNoLongerReadable true, drops the
        /// script-readable copy.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        // Raw data is in the texture's own layout: rows from the bottom, bytes as the format says.
        public void LoadRawTextureData(byte[] data)
        {
            int size = HasAlpha ? 4 : 3;
            if (data.Length < pixels.Length * size) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0, j = 0; i < pixels.Length; i++, j += size)
                pixels[i] = new Color32(data[j], data[j + 1], data[j + 2], HasAlpha ? data[j + 3] : (byte)255);
        }

        // Decodes PNG, JPG, BMP, TGA...; the texture takes the image's size. False (texture unchanged) on bad data.
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ReadComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image?.Data == null || image.Width <= 0 || image.Height <= 0) return false;
            bool alpha = image.SourceComp == ReadComponents.RedGreenBlueAlpha || image.SourceComp == ReadComponents.GreyAlpha;
            // Here the format follows the image's alpha, so a PNG without alpha becomes RGB24;
            // Unity loads every PNG as ARGB32 and a JPG as RGB24.
            format = alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Allocate(image.Width, image.Height);
            for (int row = 0; row < h; row++)
            for (int x = 0; x < w; x++)
            {
                int j = (row * w + x) * 4;
                pixels[(h - 1 - row) * w + x] = new Color32(image.Data[j], image.Data[j + 1], image.Data[j + 2], image.Data[j + 3]);
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            int size = HasAlpha ? 4 : 3;
            var data = new byte[w * h * size];
            for (int row = 0; row < h; row++)
            for (int x = 0; x < w; x++)
            {
                Color32 c = pixels[(h - 1 - row) * w + x];
                int j = (row * w + x) * size;
                data[j] = c.r;
                data[j + 1] = c.g;
                data[j + 2] = c.b;
                if (HasAlpha) data[j + 3] = c.a;
            }
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(data, w, h, HasAlpha ? WriteComponents.RedGreenBlueAlpha : WriteComponents.RedGreenBlue, stream);
            return stream.ToArray();
        }
    }
}
