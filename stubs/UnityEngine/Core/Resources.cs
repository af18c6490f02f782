// Stand-in for Resources and TextAsset. Resources.Load serves the data files that the game ships
// under src/Resources/ (copied beside the assemblies); any other asset is missing art and gets a
// blank placeholder of the asked type (a song asked without a type is a clip), the same object for
// the same path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public static class Resources {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Forget() { loaded.Clear(); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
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
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])FindObjectsOfTypeAll(typeof(T)); }
        public static Object[] FindObjectsOfTypeAll(Type type) {
            var all = Object.Find(type, true).Concat(loaded.Values.Where(o => o && type.IsInstanceOfType(o))).ToArray();
            Array arr = Array.CreateInstance(type, all.Length);
            Array.Copy(all, arr, all.Length);
            return (Object[])arr;
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { doneFlag = true, progressValue = 1f }; }
    }
}

namespace UnityEngine {
    public class TextAsset : Object {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
    }
}
