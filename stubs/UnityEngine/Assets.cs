// Stand-in for Unity's art assets (Sprite, AudioClip, Texture, Texture2D, Material, Font, Shader): they keep the values set
// and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A 2D image; art only.</summary>
    public class Sprite : Object { }

    /// <summary>A sound; art only. Its length in seconds is 0 unless its asset file sets it.</summary>
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        public float length { get { return m_Length; } }
    }

    /// <summary>A font; art only.</summary>
    public class Font : Object { }

    /// <summary>
    /// An image with a size in pixels.
    /// </summary>
    public class Texture : Object
    {
        [SerializeField] protected int m_Width;
        [SerializeField] protected int m_Height;

        public int width { get { return m_Width; } }

        public int height { get { return m_Height; } }
    }

    /// <summary>
    /// A texture whose pixels can be read and written.
    /// </summary>
    public class Texture2D : Texture
    {
        /// <summary>The pixels, row by row from the bottom; made on the first write.</summary>
        private Color[] m_Pixels;

        /// <summary>For the asset loader.</summary>
        private Texture2D() { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>The pixel at (x, y); clear where nothing was written.</summary>
        public Color GetPixel(int x, int y)
        {
            return m_Pixels != null ? m_Pixels[y * m_Width + x] : Color.clear;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (m_Pixels == null)
                m_Pixels = new Color[m_Width * m_Height];
            m_Pixels[y * m_Width + x] = color;
        }

        /// <summary>Uploads the pixels to the graphics card: nothing to do here.</summary>
        public void Apply() { }

        /// <summary>Copies screen pixels: there is no screen, so it does nothing.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    /// <summary>
    /// A material: a texture and named shader values.
    /// </summary>
    public class Material : Object
    {
        public Texture mainTexture;

        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public void SetColor(string name, Color color) { m_Colors[name] = color; }

        /// <summary>The colour set under name, or white, the shaders' default colour.</summary>
        public Color GetColor(string name)
        {
            Color color;
            return m_Colors.TryGetValue(name, out color) ? color : Color.white;
        }
    }

    /// <summary>
    /// Shaders; only the global keywords are kept.
    /// </summary>
    public class Shader : Object
    {
        /// <summary>The keywords turned on.</summary>
        internal static HashSet<string> s_Keywords = new HashSet<string>();

        public static void EnableKeyword(string keyword) { s_Keywords.Add(keyword); }

        public static void DisableKeyword(string keyword) { s_Keywords.Remove(keyword); }
    }
}
