// Stand-in for the Unity engine: textures with real pixels, render textures, materials, meshes and fonts.
using System;
using System.IO;
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum FilterMode
    {
        Bilinear,
        Trilinear
    }

    public enum RenderTextureFormat
    {
        ARGB32
    }

    public enum RenderTextureReadWrite
    {
        Linear
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        private Color32[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        /// <summary>
        /// The format and mip chain are ignored: pixels are always kept as Color32 with no mip
        /// levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
            : this(width, height)
        {
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < pixels.Length)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }

            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>
        /// Coordinates out of range are always clamped to the edge, whatever wrapMode says; Unity
        /// clamps or repeats them by the texture's wrap mode.
        /// </summary>
        private Color GetPixel(int x, int y) =>
            pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

        public Color GetPixelBilinear(float u, float v)
        {
            float px = u * width;
            float py = v * height;
            int x0 = (int)MathF.Floor(px);
            int y0 = (int)MathF.Floor(py);
            float fx = px - x0;
            float fy = py - y0;
            Color bottom = Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color top = Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Lerp(bottom, top, fy);
        }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
            return true;
        }

        /// <summary>
        /// Does nothing, as pixels live only in this array; in Unity this uploads the changed
        /// pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }

            if (image == null || image.Width <= 0 || image.Height <= 0)
            {
                return false;
            }

            var loaded = new Color32[image.Width * image.Height];
            for (int y = 0; y < image.Height; y++)
            {
                int source = (image.Height - 1 - y) * image.Width * 4;
                for (int x = 0; x < image.Width; x++)
                {
                    int i = source + x * 4;
                    loaded[y * image.Width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }

            width = image.Width;
            height = image.Height;
            pixels = loaded;
            return true;
        }

        private static Color Lerp(Color a, Color b, float t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Only the size is kept; depth, format and read-write mode are ignored and no pixels are
        /// held.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];

        public Vector3[] vertices
        {
            get => (Vector3[])vertexArray.Clone();
            set => vertexArray = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }
    }

    public class Font : Object
    {
        private static readonly string[] FontExtensions = { ".ttf", ".otf", ".ttc" };

        /// <summary>
        /// Gives font file names without extension from two fixed folders, not the font names Unity
        /// reads from the system.
        /// </summary>
        public static string[] GetOSInstalledFontNames()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return new[] { "/usr/share/fonts", Path.Combine(home, ".fonts") }
                .Where(Directory.Exists)
                .SelectMany(dir => Directory.EnumerateFiles(dir, "*", new EnumerationOptions { RecurseSubdirectories = true }))
                .Where(file => FontExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                .Select(Path.GetFileNameWithoutExtension)
                .Distinct()
                .OrderBy(name => name, StringComparer.Ordinal)
                .ToArray();
        }
    }
}
