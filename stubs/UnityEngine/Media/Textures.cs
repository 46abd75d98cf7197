// Stand-in for the Unity engine: UnityEngine.Texture, Texture2D, RenderTexture, Sprite and their enums.
// Texture2D really stores its pixels; PNG is the only image format read and written.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D keeps its pixels in one Color array indexed y * width + x, which GetPixel,
    /// GetPixels, ReadPixels and the PNG encode and decode all share, while RenderTexture and
    /// Sprite hold sizes and settings but no pixels.
    /// </summary>
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;

        // For blank placeholder assets.
        private Texture2D() : this(1, 1, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored: only the full-size pixel array is kept, whereas Unity would also
        /// build mip levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Texture dimensions must be positive");
            m_Width = width;
            m_Height = height;
            format = textureFormat;
            m_Pixels = new Color[width * height];
        }

        public TextureFormat format { get; private set; }

        internal override Object CloneForInstantiate()
        {
            Texture2D copy = (Texture2D)base.CloneForInstantiate();
            copy.m_Pixels = (Color[])m_Pixels.Clone();
            return copy;
        }

        // Coordinates outside the texture are clamped to the edge.
        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped here, whereas Unity clamps or repeats
            // them by the texture's wrap mode.
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + m_Width + " or " + y + " + " + blockHeight + " > " + m_Height + ")");
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(m_Pixels, (y + row) * m_Width + x, block, row * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException("colors");
            if (colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        // Pixels are already where they are read from; there is no GPU copy to refresh.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        /// <summary>
        /// The format and pixels stay as they are, whereas Unity converts the texture to a
        /// compressed format.
        /// </summary>
        public void Compress(bool highQuality) { }

        // Copies from the active RenderTexture (or the screen: EngineLoop.ScreenColor) into this texture at destX/destY.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            int srcX = (int)source.x, srcY = (int)source.y;
            int w = (int)source.width, h = (int)source.height;
            int srcWidth = rt != null ? rt.width : Screen.width;
            int srcHeight = rt != null ? rt.height : Screen.height;
            for (int row = 0; row < h; row++)
            {
                int sy = srcY + row, dy = destY + row;
                if (sy < 0 || sy >= srcHeight || dy < 0 || dy >= m_Height) continue;
                for (int col = 0; col < w; col++)
                {
                    int sx = srcX + col, dx = destX + col;
                    if (sx < 0 || sx >= srcWidth || dx < 0 || dx >= m_Width) continue;
                    m_Pixels[dy * m_Width + dx] = rt != null ? rt.GetPixel(sx, sy) : EngineLoop.ScreenColor;
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            Color32[] pixels = new Color32[m_Pixels.Length];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = m_Pixels[i];
            return PngCodec.Encode(m_Width, m_Height, pixels);
        }

        // The stand-in has no JPEG codec: it writes lossless PNG data, which LoadImage reads back.
        public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }

        // Replaces size and pixels with the decoded image; false (texture unchanged) when the data can't be read.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            Color32[] pixels;
            if (!PngCodec.TryDecode(data, out w, out h, out pixels)) return false;
            m_Width = w;
            m_Height = h;
            m_Pixels = new Color[w * h];
            for (int i = 0; i < pixels.Length; i++) m_Pixels[i] = pixels[i];
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        // For blank placeholder assets.
        private RenderTexture() : this(256, 256, 24) { }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        // Nothing is rendered into it, so it reads back as cleared (transparent black).
        internal Color GetPixel(int x, int y) { return Color.clear; }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        internal Vector2 pivot { get; private set; }
        internal float pixelsPerUnit { get; private set; }

        // Size in world units, centred on the pivot.
        internal Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit;
                Vector2 centre = (rect.size * 0.5f - pivot) / pixelsPerUnit;
                return new Bounds(centre, size);
            }
        }

        // pivot is relative (0..1) to the rect.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null) throw new ArgumentNullException("texture");
            if (rect.xMin < 0f || rect.yMin < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new ArgumentException("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            return sprite;
        }
    }
}
