// Stand-in for materials, shaders and textures: Material keeps its named properties, textures keep real pixel arrays (a blank texture is 1x1 white), movies play for their duration without frames.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }

    public sealed class Shader : Object {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        public Shader() { }
        // Every shader the scripts ask for exists, as a named placeholder.
        public static Shader Find(string name) {
            Shader s;
            if (!found.TryGetValue(name, out s) || !s) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object {
        readonly Dictionary<string, object> props;
        public Shader shader;

        // A blank material is the placeholder for missing art: a Diffuse one.
        public Material() : this(Shader.Find("Diffuse")) { }
        public Material(Shader shader) { this.shader = shader; props = new Dictionary<string, object>(); name = shader == null ? "" : shader.name; }
        public Material(Material source) {
            shader = source.shader;
            props = new Dictionary<string, object>(source.props);
            name = source.name;
        }
        internal Material CopyForInstance() { return new Material(this) { name = name.EndsWith(" (Instance)") ? name : name + " (Instance)" }; }

        // Every placeholder shader has a main colour and a main texture; other properties exist
        // once something sets them.
        public bool HasProperty(string propertyName) { return propertyName == "_Color" || propertyName == "_MainTex" || props.ContainsKey(propertyName); }

        T Get<T>(string key, T fallback) { object v; return props.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string propertyName, Color value) { props[propertyName] = value; }
        public Color GetColor(string propertyName) { return Get(propertyName, propertyName == "_Color" ? Color.white : Color.clear); }
        public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public void SetTexture(string propertyName, Texture value) { props[propertyName] = value; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { props[propertyName + "_Offset"] = offset; }
    }

    public class Texture : Object {
        internal int w = 1, h = 1;
        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public sealed class Texture2D : Texture {
        Color[] pixels;
        static Texture2D white;

        public Texture2D() : this(1, 1) { }
        public static Texture2D whiteTexture { get { return white ?? (white = new Texture2D()); } }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
            Resize(width, height);
        }
        void Resize(int width, int height) {
            w = width; h = height;
            pixels = new Color[Math.Max(0, width * height)];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
        }
        void Put(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        // Copies from the active render target; nothing is drawn, so the screen is black.
        public void ReadPixels(Rect source, int destX, int destY) {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) Put(destX + x, destY + y, Color.black);
        }

        // Puts the textures side by side in one row, resizes this texture to the atlas, and returns
        // each texture's place in it as fractions of the atlas (zero for a missing texture).
        public Rect[] PackTextures(Texture2D[] textures, int padding) {
            int total = 0, tall = 1;
            foreach (Texture2D t in textures) if (t != null) { total += t.w + padding; tall = Math.Max(tall, t.h); }
            total = Math.Max(1, total - padding);
            Resize(total, tall);
            var rects = new Rect[textures.Length];
            int x = 0;
            for (int i = 0; i < textures.Length; i++) {
                Texture2D t = textures[i];
                if (t == null) continue;
                for (int py = 0; py < t.h; py++)
                    for (int px = 0; px < t.w; px++) Put(x + px, py, t.pixels[py * t.w + px]);
                rects[i] = new Rect((float)x / total, 0f, (float)t.w / total, (float)t.h / tall);
                x += t.w + padding;
            }
            return rects;
        }
    }

    public sealed class RenderTexture : Texture {
        public static RenderTexture active;
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { w = width; h = height; }
    }

    public sealed class Cubemap : Texture { }

    public sealed class MovieTexture : Texture {
        bool playing;
        float startedAt;
        public bool loop;
        // Missing art: a movie lasts one second unless the start or a test says otherwise.
        public float duration = 1f;

        public void Play() { if (!isPlaying) { playing = true; startedAt = Time.unscaledTime; } }
        public bool isPlaying { get { if (playing && !loop && Time.unscaledTime - startedAt >= duration) playing = false; return playing; } }
    }
}
