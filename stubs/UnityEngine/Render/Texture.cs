// Stand-in for Unity's Texture and Texture2D: a width × height Color32 array in memory (bottom row first); nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public partial class Texture : Object
    {
        [SerializeField] private FilterMode m_FilterMode = FilterMode.Bilinear;

        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }

        public FilterMode filterMode
        {
            get => m_FilterMode;
            set => m_FilterMode = value;
        }
    }

    public partial class Texture2D : Texture
    {
        private Color32[] pixels;
        private bool readable = true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipChain argument is ignored and every format is held as one level of Color32,
        /// unlike Unity, which also allocates mipmap levels and stores texels in the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0)
                throw new ArgumentException("Texture dimensions can not be negative.");
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color32[width * height];
        }

        public TextureFormat format { get; }

        private static Texture2D white;

        /// <summary>A 4x4 texture of opaque white, made once.</summary>
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4) { name = "UnityWhite" };
                    Color32[] colors = new Color32[16];
                    for (int i = 0; i < colors.Length; i++)
                        colors[i] = new Color32(255, 255, 255, 255);
                    white.SetPixels32(colors);
                    white.Apply();
                }
                return white;
            }
        }

        public Color32[] GetPixels32()
        {
            CheckReadable();
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            CheckReadable();
            if (colors == null)
                throw new ArgumentNullException(nameof(colors));
            if (colors.Length != pixels.Length)
                throw new ArgumentException($"SetPixels32 needs {pixels.Length} colors for texture '{name}', got {colors.Length}.");
            Array.Copy(colors, pixels, pixels.Length);
        }

        // Nothing to upload; makeNoLongerReadable drops the pixel copy, as the real one frees the CPU side.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            CheckReadable();
            if (makeNoLongerReadable)
            {
                readable = false;
                pixels = null;
            }
        }

        private void CheckReadable()
        {
            // Reading a texture that is no longer readable throws InvalidOperationException here,
            // where Unity throws UnityException.
            if (!readable)
                throw new InvalidOperationException($"Texture '{name}' is not readable: its pixels were released by Apply(makeNoLongerReadable: true).");
        }
    }
}
