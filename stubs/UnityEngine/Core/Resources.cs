// Stand-in for Resources and PlayerPrefs. Resources.Load serves the data files that the game ships
// under src/Resources/ (copied beside the assemblies); any other asset is missing art and gets a
// blank placeholder of the asked type (a song asked without a type is a clip), the same object for
// the same path. PlayerPrefs live in a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public static class Resources {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Forget() { loaded.Clear(); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type) {
            // The songs (the project's music, "b1s_..." and "effect_..."), which the scripts load
            // without a type, are clips.
            if (type == typeof(Object) && (path.StartsWith("b1s_") || path.StartsWith("effect_"))) type = typeof(AudioClip);
            string key = path + "|" + type.Name;
            Object o;
            if (loaded.TryGetValue(key, out o) && o) return o;
            string file = Directory.Exists(Engine.ResourcesPath)
                ? Directory.GetFiles(Engine.ResourcesPath, "*", SearchOption.AllDirectories)
                    .FirstOrDefault(f => Path.ChangeExtension(f.Substring(Engine.ResourcesPath.Length + 1), null).Replace('\\', '/') == path)
                : null;
            if (file != null && (type == typeof(Object) || type == typeof(TextAsset))) o = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            // A path is one asset: asked without a type, it is the one already loaded there by type.
            else if (type == typeof(Object) && (o = loaded.Where(p => p.Key.StartsWith(path + "|") && p.Value).Select(p => p.Value).FirstOrDefault()) != null) return o;
            else if (type == typeof(Object) || type == typeof(GameObject)) o = new GameObject(path, true);
            else if (!type.IsAbstract && typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type)) o = (Object)Activator.CreateInstance(type, true);
            else return null;
            o.name = Path.GetFileName(path);
            return loaded[key] = o;
        }
        public static Object[] LoadAll(string path) { return new Object[0]; }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])FindObjectsOfTypeAll(typeof(T)); }
        public static Object[] FindObjectsOfTypeAll(Type type) {
            var all = Object.Find(type, true).Concat(loaded.Values.Where(o => o && type.IsInstanceOfType(o))).ToArray();
            Array arr = Array.CreateInstance(type, all.Length);
            Array.Copy(all, arr, all.Length);
            return (Object[])arr;
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { doneFlag = true, progressValue = 1f }; }
        public static void UnloadAsset(Object asset) { }
    }

    public static class PlayerPrefs {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.txt"); } }
        static Dictionary<string, string> Values {
            get {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath)) {
                        int i = line.IndexOf('\t');
                        if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return values;
            }
        }
        static void Set(string key, string value) { Values[key] = value; Save(); }
        public static void Save() {
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
        internal static void Forget() { values = null; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v; int r; return Values.TryGetValue(key, out v) && int.TryParse(v, out r) ? r : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { string v; float r; return Values.TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out r) ? r : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }
}

namespace UnityEngine {
    public class TextAsset : Object {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
    }
}
