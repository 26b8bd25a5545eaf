// Stand-in for the Unity engine: Texture, Texture2D (pixels in memory, PNG encode/decode of RGBA/RGB 8-bit) and RenderTexture.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color32[] _pixels;

        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            Resize(width, height);
        }

        public TextureFormat format { get; private set; }
        /// <summary>
        /// Always 1 here, even when a mipmap chain was asked for; Unity reports the texture's real
        /// number of mip levels.
        /// </summary>
        public int mipmapCount { get { return 1; } }

        public bool Resize(int w, int h)
        {
            width = w;
            height = h;
            _pixels = new Color32[w * h];
            return true;
        }

        public bool Resize(int w, int h, TextureFormat f, bool mipmap) { format = f; return Resize(w, h); }
        /// <summary>
        /// Out-of-range coordinates are always clamped here; Unity clamps or repeats them according
        /// to wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) { return _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        /// <summary>
        /// u and v pick a single pixel by truncation, with no blending, whereas Unity interpolates
        /// between neighbouring pixels.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * width), (int)(v * height)); }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) { _pixels[y * width + x] = c; } }
        public Color32[] GetPixels32() { return (Color32[])_pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length)); }
        public Color[] GetPixels() { return Array.ConvertAll(_pixels, c => (Color)c); }
        public void SetPixels(Color[] colors) { SetPixels32(Array.ConvertAll(colors, c => (Color32)c)); }

        public void SetPixels(int x, int y, int w, int h, Color[] colors)
        {
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    SetPixel(x + i, y + j, colors[j * w + i]);
                }
            }
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        /// <summary>
        /// Does nothing here, and format stays as it was; Unity compresses the texture and changes
        /// its format.
        /// </summary>
        public void Compress(bool highQuality) { }
        /// <summary>
        /// Both overloads leave the pixels unchanged; Unity copies the rectangle from the active
        /// render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = _pixels[y * width + x];
                    raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true))
            {
                raw.Position = 0;
                raw.CopyTo(zs);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>
        /// Both overloads return PNG bytes and ignore quality; Unity encodes JPG.
        /// </summary>
        public byte[] EncodeToJPG() { return EncodeToPNG(); }
        public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }

        /// <summary>
        /// Only 8-bit RGB or RGBA non-interlaced PNG data loads here; anything else, JPG included,
        /// returns false, while Unity also decodes JPG and other PNG kinds.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                int w = 0, h = 0, type = 0;
                MemoryStream idat = new MemoryStream();
                for (int p = 8; p + 8 <= data.Length;)
                {
                    int len = (data[p] << 24) | (data[p + 1] << 16) | (data[p + 2] << 8) | data[p + 3];
                    string kind = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
                    if (kind == "IHDR")
                    {
                        w = (data[p + 8] << 24) | (data[p + 9] << 16) | (data[p + 10] << 8) | data[p + 11];
                        h = (data[p + 12] << 24) | (data[p + 13] << 16) | (data[p + 14] << 8) | data[p + 15];
                        type = data[p + 17];
                        if (data[p + 16] != 8 || (type != 6 && type != 2) || data[p + 20] != 0)
                        {
                            return false;
                        }
                    }
                    else if (kind == "IDAT")
                    {
                        idat.Write(data, p + 8, len);
                    }
                    p += len + 12;
                }
                int bpp = type == 6 ? 4 : 3, stride = w * bpp;
                MemoryStream raw = new MemoryStream();
                idat.Position = 0;
                using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress))
                {
                    zs.CopyTo(raw);
                }
                byte[] b = raw.ToArray();
                byte[] prev = new byte[stride], line = new byte[stride];
                Resize(w, h);
                for (int y = 0; y < h; y++)
                {
                    int f = b[y * (stride + 1)];
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= bpp ? line[i - bpp] : 0, up = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                        int pa = Math.Abs(up - c), pb = Math.Abs(a - c), pc = Math.Abs(a + up - 2 * c);
                        int pred = f == 1 ? a : f == 2 ? up : f == 3 ? (a + up) / 2 : f == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? up : c) : 0;
                        line[i] = (byte)(b[y * (stride + 1) + 1 + i] + pred);
                    }
                    for (int x = 0; x < w; x++)
                    {
                        _pixels[(h - 1 - y) * w + x] = new Color32(line[x * bpp], line[x * bpp + 1], line[x * bpp + 2], bpp == 4 ? line[x * bpp + 3] : (byte)255);
                    }
                    byte[] t = prev;
                    prev = line;
                    line = t;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string kind, byte[] data)
        {
            byte[] head = new byte[8];
            BigEndian(head, 0, data.Length);
            System.Text.Encoding.ASCII.GetBytes(kind, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            byte[] tail = new byte[4];
            BigEndian(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }

        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool Create() { return true; }
        public void Release() { }
        public bool IsCreated() { return true; }
        /// <summary>
        /// Each call makes a new texture, and ReleaseTemporary does nothing, unlike Unity, which
        /// reuses textures from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depth = 0) { return new RenderTexture(width, height, depth); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }
}
