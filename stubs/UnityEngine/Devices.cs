// Stand-in for the Unity engine's devices and assets, plainly (no renderer, sound card or video
// decoder here): cameras, lights, audio that plays through time, textures with real pixels (decoded
// by StbImageSharp), meshes, renderers, and the legacy GUITexture and GUIText with measured text.
using System;
using System.IO;
using System.Linq;
using StbImageSharp;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Crosstales.RTVoice")]

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        /// <summary>The viewport, in fractions of the screen.</summary>
        public Rect rect = new Rect(0, 0, 1, 1);
        public int pixelWidth { get { return (int)(rect.width * Screen.width); } }
        public int pixelHeight { get { return (int)(rect.height * Screen.height); } }
    }
    public class AudioListener : Behaviour { }
    public class GUILayer : Behaviour { }
    public class Collider : Component { public bool enabled = true; }
    public class MeshCollider : Collider { }

    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public LightShadows shadows = LightShadows.None;
    }

    /// <summary>Samples as floats in -1..1, interleaved by channel.</summary>
    public class AudioClip : Object
    {
        internal float[] data = new float[0];
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public int samples { get { return data.Length / Math.Max(1, channels); } }
        public float length { get { return (float)samples / frequency; } }

        public bool GetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, buffer, 0, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }

        /// <summary>Reads a RIFF WAV file of 8, 16 or 32-bit PCM, or 32-bit float; null if it isn't one.</summary>
        internal static AudioClip FromWav(byte[] b)
        {
            if (b.Length < 12 || System.Text.Encoding.ASCII.GetString(b, 0, 4) != "RIFF") return null;
            int pos = 12, format = 1, channels = 1, rate = 44100, bits = 16;
            while (pos + 8 <= b.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                if (id == "fmt ")
                {
                    format = BitConverter.ToInt16(b, pos + 8);
                    channels = BitConverter.ToInt16(b, pos + 10);
                    rate = BitConverter.ToInt32(b, pos + 12);
                    bits = BitConverter.ToInt16(b, pos + 22);
                }
                else if (id == "data")
                {
                    int bytesPer = bits / 8;
                    // Written to a pipe, the size may be left unset (0 or 0x7fffffff): take what is there.
                    if (size <= 0 || size > b.Length - pos - 8) size = b.Length - pos - 8;
                    var d = new float[size / bytesPer];
                    for (int i = 0; i < d.Length; i++)
                    {
                        int o = pos + 8 + i * bytesPer;
                        d[i] = bits == 8 ? (b[o] - 128) / 128f
                             : bits == 16 ? BitConverter.ToInt16(b, o) / 32768f
                             : format == 3 ? BitConverter.ToSingle(b, o)
                             : BitConverter.ToInt32(b, o) / 2147483648f;
                    }
                    return new AudioClip { channels = channels, frequency = rate, data = d };
                }
                pos += 8 + size + (size & 1);
            }
            return null;
        }
    }

    /// <summary>No sound card: a playing source advances time by deltaTime * pitch and stops at the clip's end.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float time;
        bool playing, paused;
        public bool isPlaying { get { return playing && !paused; } }
        public void Play() { if (clip == null) return; playing = true; paused = false; if (time >= clip.length) time = 0; }
        public void Stop() { playing = false; paused = false; time = 0; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
        internal void Tick()
        {
            if (!isPlaying || !enabled || clip == null) return;
            time += Time.deltaTime * pitch;
            if (time < clip.length) return;
            playing = false; time = 0;
        }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>Real pixels, rows from the bottom up as the engine keeps them.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = Enumerable.Repeat(new Color(1, 1, 1, 1), width * height).ToArray();
        }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors)
        {
            pixels = format == TextureFormat.RGB24 ? colors.Select(c => new Color(c.r, c.g, c.b, 1)).ToArray() : (Color[])colors.Clone();
        }
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void Apply(bool updateMipmaps) { }
        public void Compress(bool highQuality) { }

        internal static Texture2D Decode(byte[] data)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return null; }
            var t = new Texture2D(img.Width, img.Height);
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int o = ((img.Height - 1 - y) * img.Width + x) * 4;
                    t.pixels[y * img.Width + x] = new Color32(img.Data[o], img.Data[o + 1], img.Data[o + 2], img.Data[o + 3]);
                }
            return t;
        }
    }

    /// <summary>No decoder: a movie knows its file and, where the header tells it (an MP4 mvhd box),
    /// its length in seconds; otherwise its length is 0.</summary>
    public class MovieTexture : Texture
    {
        public string path { get; private set; }
        public float duration { get; private set; }
        internal MovieTexture(string path, byte[] data) { this.path = path; duration = Mp4Length(data); }

        internal static float Mp4Length(byte[] b)
        {
            if (b == null) return 0;
            for (int i = 4; i + 28 < b.Length; i++)
            {
                if (b[i] != 'm' || b[i + 1] != 'v' || b[i + 2] != 'h' || b[i + 3] != 'd') continue;
                int v = b[i + 4];
                if (v == 1 && i + 36 < b.Length) return (float)((double)BE(b, i + 28, 8) / BE(b, i + 24, 4));
                ulong scale = BE(b, i + 16, 4), dur = BE(b, i + 20, 4);
                return scale == 0 ? 0 : (float)((double)dur / scale);
            }
            return 0;
        }
        static ulong BE(byte[] b, int o, int n) { ulong v = 0; for (int k = 0; k < n; k++) v = v << 8 | b[o + k]; return v; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        /// <summary>The project calls it but reads no result.</summary>
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        Mesh m;
        public Mesh mesh { get { return m; } set { m = value; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material mat;
        public Material material { get { return mat ?? (mat = new Material(Shader.Find("Standard"))); } set { mat = value; } }
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
    }
    public class MeshRenderer : Renderer { }

    public class Font : Object { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center }

    /// <summary>Plain text measure shared by GUIText and UI.Text: a character is half the font size
    /// wide, a line 1.15 font sizes high; font size 0 means the default 16.</summary>
    public static class TextMeasure
    {
        public static Vector2 Size(string text, int fontSize)
        {
            int size = fontSize <= 0 ? 16 : fontSize;
            string[] lines = (text ?? "").Replace("\r", "").Split('\n');
            int longest = lines.Max(l => l.Length);
            return new Vector2(longest * size * 0.5f, (text ?? "") == "" ? 0 : lines.Length * size * 1.15f);
        }
        /// <summary>The rect's lower-left corner for a point (x, y) and an anchor.</summary>
        public static Vector2 Corner(TextAnchor anchor, float x, float y, Vector2 size)
        {
            int col = (int)anchor % 3, row = (int)anchor / 3;
            return new Vector2(x - size.x * col / 2f, y - size.y * (2 - row) / 2f);
        }
    }

    public class GUIElement : Behaviour { }

    /// <summary>A screen-space picture: its place is the transform's position in screen fractions plus pixelInset.</summary>
    public class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
        public Rect ScreenRect()
        {
            Vector3 p = transform.position;
            return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
        }
    }

    /// <summary>A screen-space text at the transform's position in screen fractions plus pixelOffset.</summary>
    public class GUIText : GUIElement
    {
        string value = "";
        public string text { get { return value; } set { this.value = value ?? ""; } }
        public int fontSize;
        public TextAnchor anchor = TextAnchor.UpperLeft;
        public TextAlignment alignment = TextAlignment.Left;
        public Font font;
        Material mat = new Material(Shader.Find("GUI/Text Shader"));
        /// <summary>Set to null, the default text material comes back.</summary>
        public Material material { get { return mat; } set { mat = value ?? new Material(Shader.Find("GUI/Text Shader")); } }
        /// <summary>The text's colour, kept in its material.</summary>
        public Color color { get { return mat.color; } set { mat.color = value; } }
        public Vector2 pixelOffset;
        /// <summary>Measured from the text's lines and font size, placed by the anchor.</summary>
        public Rect GetScreenRect()
        {
            Vector2 size = TextMeasure.Size(text, fontSize);
            Vector3 p = transform.position;
            Vector2 c = TextMeasure.Corner(anchor, p.x * Screen.width + pixelOffset.x, p.y * Screen.height + pixelOffset.y, size);
            return new Rect(c.x, c.y, size.x, size.y);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
