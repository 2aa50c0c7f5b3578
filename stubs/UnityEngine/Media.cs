// Stand-in for Unity's rendering, animation and audio components. Nothing is drawn or heard:
// textures keep real pixels (PNG through BigGustave), animations and sounds keep their clip, speed
// and time and play for their length in simulated time; missing art is a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public WrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The format and mipmap arguments are ignored in this stub, and every texture keeps one
        /// Color per pixel, whereas Unity allocates storage in the given format and, when asked, a
        /// mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public void Apply() { }

        /// <summary>A real PNG of the pixels, row 0 at the bottom as in Unity.</summary>
        public byte[] EncodeToPNG()
        {
            var builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    builder.SetPixel(new Pixel(B(c.r), B(c.g), B(c.b), B(c.a), false), x, height - 1 - y);
                }
            using (var ms = new MemoryStream()) { builder.Save(ms); return ms.ToArray(); }
        }
        private static byte B(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }

        internal static Texture2D FromPng(byte[] data)
        {
            try
            {
                Png png = Png.Open(data);
                var t = new Texture2D(png.Width, png.Height);
                for (int y = 0; y < png.Height; y++)
                    for (int x = 0; x < png.Width; x++)
                    {
                        Pixel p = png.GetPixel(x, y);
                        t.pixels[(png.Height - 1 - y) * png.Width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                    }
                return t;
            }
            catch (Exception) { return null; }
        }

        /// <summary>Unity's answer to a texture that can't be decoded: 8x8, with no name.</summary>
        internal static Texture2D ErrorTexture()
        {
            var t = new Texture2D(8, 8);
            for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = new Color(1, 0, 1, 1);
            return t;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Color color = Color.white;
        public Texture mainTexture;
        public Material() { }
        /// <summary>
        /// Copies only the colour and main texture, not the values set through SetColor, SetFloat
        /// or SetVector, unlike Unity's copy constructor, which copies every property of the
        /// source.
        /// </summary>
        public Material(Material source) { color = source.color; mainTexture = source.mainTexture; }
        public void SetColor(string propertyName, Color c) { properties[propertyName] = c; }
        public void SetVector(string propertyName, Vector4 v) { properties[propertyName] = v; }
        public void SetFloat(string propertyName, float f) { properties[propertyName] = f; }
        public Color GetColor(string propertyName) { return properties.TryGetValue(propertyName, out object v) ? (Color)v : Color.white; }
        public float GetFloat(string propertyName) { return properties.TryGetValue(propertyName, out object v) ? (float)v : 0f; }
        public Vector4 GetVector(string propertyName) { return properties.TryGetValue(propertyName, out object v) ? (Vector4)v : new Vector4(); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        /// <summary>
        /// Both properties give the one Material here, unlike Unity, where reading material gives
        /// the renderer its own copy, so that changes to it don't reach other renderers sharing
        /// sharedMaterial.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Collider : Component { public bool enabled = true; }
    public class BoxCollider : Collider { }

    public class GUITexture : Behaviour
    {
        public Texture texture;
        public Color color = Color.gray;
    }

    public class Camera : Behaviour
    {
        public int cullingMask = -1;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                return Engine.AllObjects().Where(go => go.activeInHierarchy && go.tag == "MainCamera")
                    .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }
        public static Camera mainCamera { get { return main; } }
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationClip() { }
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AnimationState
    {
        private float time_;
        private float setAt;
        internal bool playing;
        public AnimationClip clip { get; internal set; }
        public string name { get { return clip.name; } }
        public float length { get { return clip.length; } }
        public float speed = 1f;
        public WrapMode wrapMode = WrapMode.Default;
        public bool enabled { get { return playing; } set { playing = value; } }

        /// <summary>The time in the clip, moving with simulated time while it plays.</summary>
        public float time
        {
            get
            {
                if (!playing) return time_;
                float t = time_ + (Time.time - setAt) * speed;
                return wrapMode == WrapMode.Loop ? (length > 0 ? ((t % length) + length) % length : 0) : Mathf.Clamp(t, 0, length);
            }
            set { time_ = value; setAt = Time.time; }
        }

        internal bool finished
        {
            get
            {
                if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever) return false;
                float t = time_ + (Time.time - setAt) * speed;
                return speed >= 0 ? t >= length : t <= 0;
            }
        }

        internal void Start()
        {
            if (playing && finished) time_ = speed >= 0 ? 0 : length;
            playing = true;
            setAt = Time.time;
        }
        internal void Stop() { playing = false; time_ = 0; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;

        public void AddClip(AnimationClip clip, string newName)
        {
            states[newName] = new AnimationState { clip = clip, wrapMode = wrapMode };
            if (this.clip == null) this.clip = clip;
        }
        public AnimationState this[string name] { get { return states.TryGetValue(name, out AnimationState s) ? s : null; } }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null) { Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState other in states.Values) if (other != s) other.Stop();
            if (!s.playing || s.finished) s.Start();
            return true;
        }
        public void Stop() { foreach (AnimationState s in states.Values) s.Stop(); }
        public void Stop(string name) { this[name]?.Stop(); }
        public bool isPlaying { get { return states.Values.Any(s => s.playing && !s.finished); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing && !s.finished; }
        public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        private float startedAt;
        private bool playing;
        public AudioClip clip;
        public float volume = 1f;
        public float pan;
        public float pitch = 1f;
        public int priority = 128;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;

        /// <summary>Every clip started on any source, in order: what the stand-in would have played.</summary>
        public static readonly List<string> Played = new List<string>();

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            startedAt = Time.time;
            Played.Add(clip.name);
        }
        public void PlayOneShot(AudioClip clip) { if (clip != null) Played.Add(clip.name); }
        /// <summary>
        /// The volumeScale argument is ignored here, whereas Unity scales that one-shot's volume by
        /// it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { PlayOneShot(clip); }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public bool isPlaying { get { return playing && clip != null && (loop || Time.time - startedAt < clip.length); } }
        public float time { get { return playing ? Time.time - startedAt : 0f; } }
    }

    public class TextAsset : Object
    {
        public string text = string.Empty;
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }

    public class Font : Object { }
}

/// <summary>Stand-in for the Standard Assets' BlurEffect image effect: nothing is drawn, only its switch is kept.</summary>
public class BlurEffect : UnityEngine.MonoBehaviour
{
    public int iterations = 3;
    public float blurSpread = 0.6f;
}
