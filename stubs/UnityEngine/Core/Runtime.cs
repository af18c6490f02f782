// Stand-ins for Time, Application, Debug, Screen, LayerMask: plain values that the frame loop and
// the start set. Time advances only with Engine.Frame, never with the wall clock.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public static class Time {
        public static float time { get; private set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;

        internal static void Advance(float step) {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            unscaledTime += step;
            realtimeSinceStartup += step;
        }
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f; timeScale = 1f; fixedDeltaTime = 0.02f; }
    }

    public static class Application {
        internal static int loadedLevelIndex;
        internal static string loadedLevelNameValue = "";
        public static int loadedLevel { get { return loadedLevelIndex; } }
        public static string loadedLevelName { get { return loadedLevelNameValue; } }
        public static int levelCount { get { return Engine.LevelCount; } }
        public static bool isLoadingLevel { get { return Engine.LoadingLevel; } }
        /// <summary>
        /// These are fixed answers, whereas Unity reports whether the code runs in the editor and
        /// in play mode.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate = -1;
        /// <summary>
        /// Both paths give the same folder here, whereas in Unity persistentDataPath and dataPath
        /// are different places.
        /// </summary>
        public static string persistentDataPath { get { return Engine.DataPath; } }
        public static string dataPath { get { return Engine.DataPath; } }

        public static void LoadLevel(int index) { Engine.RequestLevel(index, null); }
        public static void LoadLevel(string name) { Engine.RequestLevel(Engine.LevelIndex(name), null); }
        public static AsyncOperation LoadLevelAsync(int index) { var op = new AsyncOperation(); Engine.RequestLevel(index, op); return op; }
        public static AsyncOperation LoadLevelAsync(string name) { return LoadLevelAsync(Engine.LevelIndex(name)); }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Debug {
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Engine.Log("Warning: " + message); }
        public static void LogError(object message) { Engine.Log("Error: " + message); }
        public static void LogException(Exception exception) {
            string[] stack = (exception.StackTrace ?? "").Split('\n');
            // Only the first two stack trace lines are logged, whereas Unity logs the whole trace.
            Engine.Log("Exception: " + exception.GetType().Name + ": " + exception.Message + "\n" + string.Join("\n", stack, 0, Math.Min(2, stack.Length)));
        }
        /// <summary>
        /// Break, DrawLine and DrawRay do nothing here, whereas Unity pauses the editor or draws in
        /// its Scene view.
        /// </summary>
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public struct Resolution {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen {
        static int w = 1280, h = 720;
        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static bool fullScreen;
        public static bool lockCursor;
        public static bool showCursor = true;
        public static Resolution[] resolutions {
            get { return new[] { R(1024, 768), R(1280, 720), R(1366, 768), R(1600, 900), R(1920, 1080) }; }
        }
        public static Resolution currentResolution { get { return R(w, h); } }
        static Resolution R(int x, int y) { return new Resolution { width = x, height = y, refreshRate = 60 }; }
        /// <summary>
        /// The size changes at once and the refresh rate overload ignores its rate, whereas Unity
        /// applies the switch when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool full) { w = width; h = height; fullScreen = full; }
        public static void SetResolution(int width, int height, bool full, int preferredRefreshRate) { SetResolution(width, height, full); }
    }

    [Serializable]
    public struct LayerMask {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        // Layer names are project settings that are not here: a name not yet seen takes the next
        // free user layer (8 and up), the same one on every call of the run.
        public static int NameToLayer(string name) {
            int l;
            if (layers.TryGetValue(name, out l)) return l;
            l = Math.Max(8, layers.Values.Max() + 1);
            // Unity returns -1 for any name that its layer settings do not define; here -1 comes
            // only once layer 31 is taken.
            if (l > 31) return -1;
            layers[name] = l;
            return l;
        }
        public static string LayerToName(int layer) { return layers.FirstOrDefault(p => p.Value == layer).Key ?? ""; }
        public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }
}
