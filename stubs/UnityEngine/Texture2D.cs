// Stand-in for the Unity engine: Texture2D, with pixels stored in memory. LoadImage keeps the encoded bytes
// and takes the size from the PNG or JPEG header; the pixels of a loaded image are left blank. EncodeToPNG writes the pixels as a real PNG.
using System;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        Color32[] m_Pixels;
        byte[] m_Encoded;
        TextureFormat m_Format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
        }

        static Texture2D s_White, s_Black;
        public static Texture2D whiteTexture { get { return s_White ?? (s_White = Filled(Color.white, "UnityWhite")); } }
        public static Texture2D blackTexture { get { return s_Black ?? (s_Black = Filled(Color.black, "UnityBlack")); } }

        static Texture2D Filled(Color c, string name)
        {
            Texture2D t = new Texture2D(4, 4);
            t.name = name;
            Color32[] p = new Color32[16];
            for (int i = 0; i < p.Length; i++) p[i] = c;
            t.SetPixels32(p);
            return t;
        }

        public TextureFormat format { get { return m_Format; } }
        public int mipmapCount { get; private set; }
        /// <summary>
        /// True even after markNonReadable or Apply with makeNoLongerReadable; in Unity those make
        /// it false.
        /// </summary>
        public bool isReadable { get { return true; } }
        public bool alphaIsTransparency { get; set; }

        Color32[] Pixels
        {
            get
            {
                if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color32[m_Width * m_Height];
                return m_Pixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            // Coordinates past the edge are clamped, e.g. x = -3 reads column 0; Unity clamps or
            // repeats according to wrapMode, which is ignored here.
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return Pixels[y * m_Width + x];
        }
        /// <summary>
        /// No filtering: u and v are scaled and truncated to one pixel, e.g. u = 0.6 on width 4
        /// gives 2.4 and so x = 2; Unity blends neighbouring pixels.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * m_Width), (int)(v * m_Height)); }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            Pixels[y * m_Width + x] = color;
            m_Encoded = null;
        }

        public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }
        /// <summary>
        /// Only one level is stored, so the mip level is ignored and level 0 comes back, unlike
        /// Unity.
        /// </summary>
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] result = new Color[blockWidth * blockHeight];
            Color32[] p = Pixels;
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = p[(y + j) * m_Width + x + i];
            return result;
        }
        public Color32[] GetPixels32() { return (Color32[])Pixels.Clone(); }
        public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            Color32[] p = Pixels;
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    p[(y + j) * m_Width + x + i] = colors[j * blockWidth + i];
            m_Encoded = null;
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) { SetPixels(x, y, blockWidth, blockHeight, colors); }
        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != m_Width * m_Height) throw new ArgumentException("Array size must be at least width*height");
            m_Pixels = (Color32[])colors.Clone();
            m_Encoded = null;
        }
        public void SetPixels32(Color32[] colors, int miplevel) { SetPixels32(colors); }
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            Color32[] p = Pixels;
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    p[(y + j) * m_Width + x + i] = colors[j * blockWidth + i];
            m_Encoded = null;
        }

        /// <summary>
        /// Pixels live only in memory and are read directly, so there is nothing to upload; in
        /// Unity Apply copies them to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>
        /// Does nothing, and the format stays the same; Unity compresses the pixels and changes the
        /// format.
        /// </summary>
        public void Compress(bool highQuality) { }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = null;
            m_Encoded = null;
            return true;
        }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            m_Format = format;
            return Resize(width, height);
        }
        public bool Reinitialize(int width, int height) { return Resize(width, height); }

        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        /// <summary>
        /// Fills the target area with opaque black instead of reading the screen or render target
        /// as Unity does.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            Color32[] p = Pixels;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int x = destX + i, y = destY + j;
                    if (x < m_Width && y < m_Height) p[y * m_Width + x] = new Color32(0, 0, 0, 255);
                }
            m_Encoded = null;
        }

        public byte[] GetRawTextureData()
        {
            Color32[] p = Pixels;
            byte[] data = new byte[p.Length * 4];
            for (int i = 0; i < p.Length; i++) { data[i * 4] = p[i].r; data[i * 4 + 1] = p[i].g; data[i * 4 + 2] = p[i].b; data[i * 4 + 3] = p[i].a; }
            return data;
        }
        public void LoadRawTextureData(byte[] data)
        {
            Color32[] p = Pixels;
            for (int i = 0; i < p.Length && i * 4 + 3 < data.Length; i++) p[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
            m_Encoded = null;
        }

        // Keeps the file's bytes; the size comes from its header.
        internal byte[] encodedBytes { get { return m_Encoded; } }

        // A real PNG (8-bit RGBA, rows top to bottom as the file wants them); a loaded PNG gives back its own bytes.
        public byte[] EncodeToPNG()
        {
            if (m_Encoded != null && m_Encoded.Length > 8 && m_Encoded[0] == 0x89 && m_Encoded[1] == 'P') return (byte[])m_Encoded.Clone();
            var raw = new System.IO.MemoryStream();
            Color32[] p = Pixels;
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++) { Color32 c = p[y * m_Width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            var packed = new System.IO.MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(packed, System.IO.Compression.CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            PutInt(header, 0, m_Width); PutInt(header, 4, m_Height); header[8] = 8; header[9] = 6;
            PngChunk(png, "IHDR", header);
            PngChunk(png, "IDAT", packed.ToArray());
            PngChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void PngChunk(System.IO.Stream s, string type, byte[] data)
        {
            byte[] b = new byte[12 + data.Length];
            PutInt(b, 0, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            Buffer.BlockCopy(data, 0, b, 8, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            PutInt(b, 8 + data.Length, (int)~crc);
            s.Write(b, 0, b.Length);
        }

        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int w, h;
            if (data == null || !ReadImageSize(data, out w, out h))
            {
                // Unity also ends at 8 by 8 on failure but shows a question-mark image; here the
                // pixels are blank.
                Resize(8, 8);
                return false;
            }
            Resize(w, h);
            m_Encoded = (byte[])data.Clone();
            return true;
        }

        static bool ReadImageSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return width > 0 && height > 0;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    int length = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (d[i + 5] << 8) | d[i + 6];
                        width = (d[i + 7] << 8) | d[i + 8];
                        return width > 0 && height > 0;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        internal override void AfterClone()
        {
            if (m_Pixels != null) m_Pixels = (Color32[])m_Pixels.Clone();
        }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        RHalf = 15,
        RGHalf = 16,
        RGBAHalf = 17,
        RFloat = 18,
        RGFloat = 19,
        RGBAFloat = 20,
        PVRTC_RGB2 = 30,
        PVRTC_RGBA2 = 31,
        PVRTC_RGB4 = 32,
        PVRTC_RGBA4 = 33,
        ETC_RGB4 = 34,
        ETC2_RGB = 45,
        ETC2_RGBA8 = 47,
        ASTC_4x4 = 48
    }
}
