// The host's part of the engine stand-in: the scene registry, the frame loop (Start, FixedUpdate
// and the physics step, Update, coroutines and invokes, LateUpdate, OnGUI, end of frame,
// destruction), messages by method name, and the level registry. Public so that the start program
// and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<int, string> levelNames = new Dictionary<int, string>();
        static readonly Dictionary<string, Action> levelBuilders = new Dictionary<string, Action>();
        static int pendingLevel = -1;
        static AsyncOperation pendingAsync;
        static float fixedAccumulator;

        /// <summary>Seconds that one frame lasts before timeScale.</summary>
        public static float FrameStep = 0.02f;
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }
        /// <summary>persistentDataPath and dataPath.</summary>
        public static string DataPath = ".";
        /// <summary>Folder of the data files that Resources.Load serves.</summary>
        public static string ResourcesPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
        /// <summary>Every line that Debug writes, for the start and the tests to show or read.</summary>
        public static event Action<string> Logged;
        public static bool EchoLog = true;

        class InvokeEntry { public MonoBehaviour owner; public string method; public float at; }

        // ---- registry ----
        internal static void Register(GameObject go) { scene.Add(go); }
        internal static void Unregister(GameObject go) { scene.Remove(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return scene.Where(g => !g.destroyed).ToArray(); }
        internal static void Track(Behaviour b) { behaviours.Add(b); }
        internal static void Untrack(Behaviour b) { behaviours.Remove(b); }

        /// <summary>Destroys every object, clears time, the level registry and loaded assets. For tests.</summary>
        public static void Reset() {
            foreach (GameObject go in scene.ToArray()) if (go.transform.parent == null) go.DestroyNow();
            scene.Clear(); behaviours.Clear(); levelNames.Clear(); levelBuilders.Clear(); routines.Clear(); invokes.Clear(); toDestroy.Clear();
            pendingLevel = -1; pendingAsync = null; fixedAccumulator = 0f; QuitRequested = false; FrameCount = 0;
            Time.Reset(); Input.ResetAll(); AudioListener.ResetState(); Resources.Forget(); Application.loadedLevelIndex = 0; Application.loadedLevelNameValue = "";
        }

        internal static void Log(string line) {
            if (EchoLog) Console.WriteLine(line);
            Logged?.Invoke(line);
        }

        // ---- levels ----
        public static void RegisterLevel(int index, string name, Action builder) { levelNames[index] = name; levelBuilders[name] = builder; }
        public static int LevelCount { get { return levelNames.Count; } }
        public static string LevelName(int index) { string n; return levelNames.TryGetValue(index, out n) ? n : null; }
        public static int LevelIndex(string name) { foreach (var p in levelNames) if (p.Value == name) return p.Key; return -1; }

        internal static void RequestLevel(int index, AsyncOperation op) {
            if (!levelNames.ContainsKey(index)) { Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings."); return; }
            pendingLevel = index;
            pendingAsync = op;
        }
        internal static bool LoadingLevel { get { return pendingLevel >= 0; } }

        /// <summary>Loads a level now: destroys what is not kept, builds it, sends OnLevelWasLoaded.</summary>
        public static void LoadLevelNow(int index) {
            foreach (GameObject go in scene.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) go.DestroyNow();
            Application.loadedLevelIndex = index;
            Application.loadedLevelNameValue = LevelName(index);
            Time.timeSinceLevelLoad = 0f;
            Action builder;
            if (levelBuilders.TryGetValue(Application.loadedLevelNameValue, out builder)) builder();
            foreach (Behaviour b in behaviours.ToArray())
                if (b is MonoBehaviour && !b.destroyed && b.gameObject.activeInHierarchy) Call((MonoBehaviour)b, "OnLevelWasLoaded", index, false);
        }

        // ---- the frame ----
        public static void Run(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Frame(); }

        public static void Frame() {
            FrameCount++;
            // Each frame's time comes from the fixed FrameStep rather than from the real time the
            // frame took, as it does in Unity.
            Time.Advance(FrameStep);
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            float dt = Time.deltaTime;
            // Catch-up is capped at ten fixed steps per frame, and a zero or negative
            // fixedDeltaTime runs none, whereas Unity limits catch-up through
            // Time.maximumDeltaTime. The 1e-6 tolerance counts a step lost to float rounding: a
            // frame whose deltaTime equals fixedDeltaTime, 0.02 and 0.02, runs exactly one
            // FixedUpdate.
            for (int n = 0; fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f && n < 10; n++) {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                ForEachActive("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.deltaTime = dt;
            RunStarts();
            ForEachActive("Update");
            RunInvokes();
            ResumeRoutines(ReadyAfterUpdate);
            NavMeshAgent.StepAll(Time.deltaTime);
            Animator.UpdateAll();
            ForEachActive("LateUpdate");
            Renderer.SendRenderMessages();
            GUIRecorder.BeginFrame();
            // A click comes as its own MouseUp event between the Layout and Repaint events; a mouse moved with a button
            // held, as a MouseDrag event.
            foreach (EventType pass in new[] { EventType.Layout, EventType.MouseDrag, EventType.MouseUp, EventType.Repaint })
                if ((pass != EventType.MouseDrag || Input.MouseDragged) && (pass != EventType.MouseUp || GUIRecorder.HasClick)) {
                    GUIRecorder.BeginPass(pass);
                    ForEachActive("OnGUI");
                }
            GUIRecorder.EndFrame();
            ResumeRoutines(r => r.waitingFor is WaitForEndOfFrame);
            DestroyPending();
            Input.EndFrame();
            AdvanceLevelLoad();
        }

        static void AdvanceLevelLoad() {
            if (pendingLevel < 0) return;
            // Unlike Unity, where progress follows the real loading, an async load here rises 0.3
            // per frame and is clamped at 0.9. Starting from 0, it reads 0.3, 0.6 and 0.9 after
            // three frame ends, and the level is built at the end of the fourth, when progress
            // becomes 1 and isDone becomes true. A load with no AsyncOperation is built at the end
            // of the next frame end.
            if (pendingAsync != null && pendingAsync.progressValue < 0.9f) { pendingAsync.progressValue = Mathf.Min(0.9f, pendingAsync.progressValue + 0.3f); return; }
            int index = pendingLevel;
            AsyncOperation op = pendingAsync;
            pendingLevel = -1; pendingAsync = null;
            LoadLevelNow(index);
            if (op != null) { op.progressValue = 1f; op.doneFlag = true; }
        }

        static void RunStarts() {
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) {
                    b.started = true;
                    if (b is MonoBehaviour) Call((MonoBehaviour)b, "Start", null, false);
                }
        }

        static void ForEachActive(string method) {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.started && b.enabled && !b.destroyed && b is MonoBehaviour && b.gameObject.activeInHierarchy) {
                    if (method == "OnGUI") GUILayoutUtility.Reset();   // each OnGUI lays out afresh
                    Call((MonoBehaviour)b, method, null, false);
                }
        }

        static void DestroyPending() {
            var now = toDestroy.Where(p => p.Value <= Time.time).ToList();
            foreach (var p in now) { toDestroy.Remove(p); p.Key.DestroyNow(); }
        }
        internal static void ScheduleDestroy(Object obj, float delay) { toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Mathf.Max(0f, delay))); }

        // ---- messages ----
        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
        static MethodInfo[] Methods(Type type, string name) {
            string key = type.FullName + ":" + name;
            MethodInfo[] found;
            if (methodCache.TryGetValue(key, out found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())));
            return methodCache[key] = list.ToArray();
        }

        /// <summary>Calls a method by name as Unity does for messages; an IEnumerator result runs as a coroutine.</summary>
        internal static bool Call(MonoBehaviour b, string name, object arg, bool isMessage) {
            MethodInfo[] ms = Methods(b.GetType(), name);
            if (ms.Length == 0) return false;
            MethodInfo m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0)
                ?? ms[0];
            object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
            try {
                object r = m.Invoke(b, args);
                if (r is IEnumerator) StartRoutine(b, (IEnumerator)r, name);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e);
            } catch (ArgumentException e) {
                Debug.LogException(e);
            }
            return true;
        }
        static object Convert(object arg, Type to) {
            if (arg == null) return to.IsValueType ? Activator.CreateInstance(to) : null;
            if (to.IsInstanceOfType(arg)) return arg;
            try { return System.Convert.ChangeType(arg, to); } catch { return to.IsValueType ? Activator.CreateInstance(to) : null; }
        }
        internal static object Invoke(MonoBehaviour b, string name, object arg) {
            MethodInfo m = Methods(b.GetType(), name).FirstOrDefault();
            if (m == null) { Debug.LogError("Coroutine '" + name + "' couldn't be started!"); return null; }
            try { return m.Invoke(b, m.GetParameters().Length == 0 ? new object[0] : new[] { Convert(arg, m.GetParameters()[0].ParameterType) }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static Type FindType(string name) {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
                Type t;
                try { t = a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x)); } catch (ReflectionTypeLoadException) { continue; }
                if (t != null) return t;
            }
            return null;
        }

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name) {
            var c = new Coroutine { owner = owner, routine = routine, methodName = name };
            if (owner.destroyed || !owner.gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c) {
            if (c.done) return;
            c.resumeFrame = FrameCount;
            bool more;
            try { more = c.routine.MoveNext(); } catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || c.done) { Finish(c); return; }
            object y = c.routine.Current;
            c.waitingFor = y;
            if (y is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
            else if (y is IEnumerator) c.waitingFor = StartRoutine(c.owner, (IEnumerator)y, null);
        }
        static void Finish(Coroutine c) {
            c.done = true;
            routines.Remove(c);
            foreach (Coroutine w in routines.ToArray()) if (w.waitingFor == c && !w.done) Step(w);
        }
        static bool ReadyAfterUpdate(Coroutine c) {
            object y = c.waitingFor;
            if (c.resumeFrame == FrameCount) return false;
            if (y is WaitForSeconds) return Time.time >= c.resumeAt;
            if (y is Coroutine) return ((Coroutine)y).done;
            if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
            return !(y is WaitForEndOfFrame);
        }
        static void ResumeRoutines(Func<Coroutine, bool> ready) {
            foreach (Coroutine c in routines.ToArray())
                if (!c.done && !c.owner.destroyed && ready(c)) Step(c);
        }
        internal static void StopRoutine(MonoBehaviour owner, object which) {
            foreach (Coroutine c in routines.ToArray())
                if (c.owner == owner && (ReferenceEquals(c, which) || ReferenceEquals(c.routine, which) || (which is string && c.methodName == (string)which))) { c.done = true; routines.Remove(c); }
        }
        internal static void StopRoutines(MonoBehaviour owner) {
            foreach (Coroutine c in routines.ToArray()) if (c.owner == owner) { c.done = true; routines.Remove(c); }
        }
        internal static void StopRoutines(GameObject go) {
            foreach (Coroutine c in routines.ToArray()) if (c.owner.gameObject == go) { c.done = true; routines.Remove(c); }
        }

        // ---- invokes ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay) {
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + delay });
        }
        static void RunInvokes() {
            foreach (InvokeEntry i in invokes.ToArray()) {
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (Time.time < i.at || !invokes.Contains(i)) continue;
                invokes.Remove(i);
                if (i.owner.gameObject.activeInHierarchy) Call(i.owner, i.method, null, false);
            }
        }
    }
}
