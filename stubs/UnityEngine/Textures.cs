// Stand-in for the Unity engine: textures with real pixels (System.Drawing for PNG/JPG), render textures, a file-fed webcam, sprites.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public Texture() { name = ""; }

        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }

        // Pixels bottom-to-top, row by row; a fresh array filled with 'fill'.
        internal static Color32[] Blank(int w, int h, Color32 fill)
        {
            Color32[] px = new Color32[Math.Max(0, w) * Math.Max(0, h)];
            for (int i = 0; i < px.Length; i++) px[i] = fill;
            return px;
        }

        // Decodes PNG/JPG bytes into bottom-to-top pixels; false when the bytes are no image.
        internal static bool Decode(byte[] data, out int w, out int h, out Color32[] pixels, out bool hasAlpha)
        {
            w = h = 0; pixels = null; hasAlpha = false;
            if (data == null || data.Length == 0) return false;
            try
            {
                using (MemoryStream ms = new MemoryStream(data))
                using (Bitmap src = new Bitmap(ms))
                using (Bitmap bmp = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppArgb))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.DrawImage(src, new System.Drawing.Rectangle(0, 0, src.Width, src.Height));
                    }
                    hasAlpha = Image.IsAlphaPixelFormat(src.PixelFormat);
                    w = bmp.Width; h = bmp.Height;
                    BitmapData bd = bmp.LockBits(new System.Drawing.Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    try
                    {
                        byte[] row = new byte[w * 4];
                        pixels = new Color32[w * h];
                        for (int y = 0; y < h; y++)
                        {
                            Marshal.Copy(new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), row, 0, row.Length);
                            int dst = (h - 1 - y) * w;
                            for (int x = 0; x < w; x++)
                                pixels[dst + x] = new Color32(row[x * 4 + 2], row[x * 4 + 1], row[x * 4], row[x * 4 + 3]);
                        }
                    }
                    finally { bmp.UnlockBits(bd); }
                }
                return true;
            }
            catch (Exception)
            {
                w = h = 0; pixels = null;
                return false;
            }
        }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored and no mip levels exist; Unity allocates a full mip chain when it is
        /// true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            m_Width = width; m_Height = height;
            m_Pixels = Blank(width, height, new Color32(205, 205, 205, (byte)(HasAlpha ? 205 : 255)));
        }

        public TextureFormat format { get; private set; }

        bool HasAlpha { get { return format != TextureFormat.RGB24; } }

        Color32 Store(Color32 c)
        {
            if (!HasAlpha) c.a = 255;
            return c;
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            // Out-of-range coordinates are always clamped here. Unity clamps or repeats them
            // according to wrapMode, and Repeat is the default.
            x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Store(colors[i]);
        }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

        // Unity uploads to the GPU here; the pixels already are the texture.
        public void Apply() { }

        // Copies from RenderTexture.active (bottom-left origin); the screen (no active target) is blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, sw = (int)source.width, sh = (int)source.height;
            for (int j = 0; j < sh; j++)
                for (int i = 0; i < sw; i++)
                {
                    int dx = destX + i, dy = destY + j;
                    if (dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height) continue;
                    Color32 c = rt != null ? rt.Pixel(sx + i, sy + j) : new Color32(0, 0, 0, 255);
                    m_Pixels[dy * m_Width + dx] = Store(c);
                }
        }

        // Replaces size and pixels with the decoded PNG/JPG; false when the data is no image.
        public bool LoadImage(byte[] data)
        {
            int w, h; Color32[] px; bool alpha;
            if (!Decode(data, out w, out h, out px, out alpha)) return false;
            m_Width = w; m_Height = h;
            // A decoded PNG or JPG is RGB24 here when the image has no alpha, else ARGB32. Unity
            // loads every PNG as ARGB32 and every JPG as RGB24, whatever the image holds.
            format = alpha ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            m_Pixels = px;
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Store(m_Pixels[i]);
            return true;
        }

        public byte[] EncodeToPNG() { return Encode(ImageFormat.Png, 0); }
        public byte[] EncodeToJPG() { return Encode(ImageFormat.Jpeg, 75); }

        byte[] Encode(ImageFormat fmt, int quality)
        {
            int w = Math.Max(1, m_Width), h = Math.Max(1, m_Height);
            bool jpg = fmt.Guid == ImageFormat.Jpeg.Guid;
            PixelFormat pf = jpg ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            int bpp = jpg ? 3 : 4;
            using (Bitmap bmp = new Bitmap(w, h, pf))
            {
                BitmapData bd = bmp.LockBits(new System.Drawing.Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, pf);
                try
                {
                    byte[] row = new byte[w * bpp];
                    for (int y = 0; y < h; y++)
                    {
                        int src = (h - 1 - y) * m_Width;
                        for (int x = 0; x < w; x++)
                        {
                            Color32 c = (x < m_Width && y < m_Height) ? m_Pixels[src + x] : new Color32(0, 0, 0, 0);
                            row[x * bpp] = c.b; row[x * bpp + 1] = c.g; row[x * bpp + 2] = c.r;
                            if (!jpg) row[x * bpp + 3] = c.a;
                        }
                        Marshal.Copy(row, 0, new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), row.Length);
                    }
                }
                finally { bmp.UnlockBits(bd); }
                using (MemoryStream ms = new MemoryStream())
                {
                    if (jpg)
                    {
                        ImageCodecInfo codec = null;
                        foreach (ImageCodecInfo ci in ImageCodecInfo.GetImageEncoders())
                            if (ci.FormatID == ImageFormat.Jpeg.Guid) codec = ci;
                        if (codec != null)
                        {
                            using (EncoderParameters ps = new EncoderParameters(1))
                            {
                                ps.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                                bmp.Save(ms, codec, ps);
                            }
                        }
                        else bmp.Save(ms, ImageFormat.Jpeg);
                    }
                    else bmp.Save(ms, ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        Color32[] m_Pixels;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }

        /// <summary>
        /// depth and format are dropped; Unity's render texture keeps them as its depth and format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height;
        }

        public static RenderTexture active { get; set; }

        // Nothing is drawn: a camera's render is a blank (opaque black) image of this size.
        internal Color32 Pixel(int x, int y)
        {
            if (m_Pixels == null) m_Pixels = Blank(m_Width, m_Height, new Color32(0, 0, 0, 255));
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return new Color32(0, 0, 0, 255);
            return m_Pixels[y * m_Width + x];
        }
    }

    /// <summary>
    /// This device carries no fields, while Unity's device exposes name and isFrontFacing.
    /// </summary>
    public struct WebCamDevice
    {
    }

    // The camera delivers the picture of the file named by UNITY_WEBCAM_IMAGE (re-read when the file changes).
    public class WebCamTexture : Texture
    {
        Color32[] m_Pixels;
        string m_LoadedPath;
        DateTime m_LoadedTime;

        public WebCamTexture(int requestedWidth, int requestedHeight)
        {
            m_Width = 16; m_Height = 16;
        }

        static string ImagePath { get { return Environment.GetEnvironmentVariable("UNITY_WEBCAM_IMAGE"); } }

        public static WebCamDevice[] devices
        {
            get
            {
                string path = ImagePath;
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) return new WebCamDevice[0];
                return new[] { new WebCamDevice() };
            }
        }

        public float requestedFPS { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Both values are fixed, while Unity reports the device's actual rotation and mirroring.
        /// </summary>
        public int videoRotationAngle { get { return 0; } }
        public bool videoVerticallyMirrored { get { return false; } }

        public void Play() { isPlaying = true; Refresh(); }
        public void Stop() { isPlaying = false; }

        /// <summary>
        /// Once any picture is loaded, this is true on every read while playing, not only when a
        /// new frame came in as in Unity.
        /// </summary>
        public bool didUpdateThisFrame { get { return isPlaying && Refresh(); } }

        public Color32[] GetPixels32()
        {
            Refresh();
            return m_Pixels != null ? (Color32[])m_Pixels.Clone() : Blank(m_Width, m_Height, new Color32(0, 0, 0, 255));
        }

        // Loads the image when it is new or changed; true when a picture is there.
        bool Refresh()
        {
            string path = ImagePath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return m_Pixels != null;
            DateTime t = File.GetLastWriteTimeUtc(path);
            if (m_Pixels == null || path != m_LoadedPath || t != m_LoadedTime)
            {
                int w, h; Color32[] px; bool alpha;
                byte[] data;
                try { data = File.ReadAllBytes(path); }
                catch (IOException) { return m_Pixels != null; }
                if (Decode(data, out w, out h, out px, out alpha))
                {
                    m_Pixels = px; m_Width = w; m_Height = h;
                    m_LoadedPath = path; m_LoadedTime = t;
                }
            }
            return m_Pixels != null;
        }
    }

    public class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentException("Texture is null");
            // rect and pivot are not stored, so the sprite keeps only its texture and name;
            // Unity's sprite exposes both as rect and pivot.
            return new Sprite { texture = texture, name = texture.name };
        }
    }
}
