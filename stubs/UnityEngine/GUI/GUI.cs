// Stand-in for UnityEngine.GUI, GUIUtility and ScaleMode: nothing is drawn; controls are recorded by GUIRecorder and return what a command gave them.
using System.Globalization;

namespace UnityEngine {
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public static class GUI {
        public delegate void WindowFunction(int id);

        public static Color color = Color.white;
        public static bool enabled = true;
        /// <summary>True once a control changed its value (or a button fired) in this pass.</summary>
        public static bool changed;
        public static int depth;
        static GUISkin current, builtIn;
        /// <summary>The skin set last; the built-in one while none is set.</summary>
        public static GUISkin skin {
            get { return current != null ? current : (builtIn != null ? builtIn : (builtIn = new GUISkin { name = "GameSkin" })); }
            set { current = value; }
        }

        // Before each OnGUI pass, as Unity does before each OnGUI call; skin and depth keep their values.
        internal static void BeginPass() {
            enabled = true; changed = false;
            color = Color.white;
        }
        internal static void ResetAll() { BeginPass(); depth = 0; current = null; }

        internal static GUIContent C(string text) { return new GUIContent(text); }
        internal static GUIContent C(Texture image) { return new GUIContent(image) { imageOnly = true }; }
        internal static GUIContent[] C(string[] texts) { var r = new GUIContent[texts == null ? 0 : texts.Length]; for (int i = 0; i < r.Length; i++) r[i] = C(texts[i]); return r; }

        // ---- the controls, shared with GUILayout ----
        // Labels and boxes with no caption are decoration and are not recorded.
        internal static void DoLabel(string kind, GUIContent content) {
            string caption = content == null ? "" : content.Caption;
            if (caption != "") GUIRecorder.Record(kind, caption, null);
        }
        internal static bool DoButton(string kind, GUIContent content) {
            string caption = content == null ? "" : content.Caption;
            bool fired = GUIRecorder.Fire(GUIRecorder.Find(kind, caption));
            if (fired) changed = true;
            GUIRecorder.Record(kind, caption, null);
            return fired;
        }
        internal static bool DoToggle(bool value, GUIContent content) {
            string caption = content == null ? "" : content.Caption;
            GUIRecorder.Action a = GUIRecorder.Find("Toggle", caption);
            bool v = a != null && a.Value != null ? a.Value == "on" : value;
            if (v != value) changed = true;
            GUIRecorder.Record("Toggle", caption, v ? "on" : "off");
            return v;
        }
        internal static string DoText(string kind, string text, int maxLength) {
            GUIRecorder.Action a = GUIRecorder.Find(kind, "");
            string v = a != null && a.Value != null ? a.Value : text ?? "";
            if (a != null && maxLength >= 0 && v.Length > maxLength) v = v.Substring(0, maxLength);
            if (v != (text ?? "")) changed = true;
            GUIRecorder.Record(kind, "", v);
            return v;
        }
        internal static float DoSlider(float value, float start, float end) {
            GUIRecorder.Action a = GUIRecorder.Find("Slider", "");
            float v = value;
            if (a != null && a.Value != null) v = float.Parse(a.Value, CultureInfo.InvariantCulture);
            v = Mathf.Clamp(v, Mathf.Min(start, end), Mathf.Max(start, end));
            if (a != null && v != value) changed = true;
            GUIRecorder.Record("Slider", "", v.ToString("0.###", CultureInfo.InvariantCulture));
            return v;
        }
        // Each option of a selection grid or toolbar is a control of its own.
        internal static int DoGrid(int selected, GUIContent[] contents) {
            int n = contents == null ? 0 : contents.Length, result = selected;
            string[] captions = new string[n];
            for (int i = 0; i < n; i++) {
                captions[i] = contents[i] == null ? "" : contents[i].Caption;
                GUIRecorder.Action a = GUIRecorder.Find("Option", captions[i]);
                if (a != null && (a.Click || a.Value == "on")) result = i;
            }
            if (result != selected) changed = true;
            for (int i = 0; i < n; i++) GUIRecorder.Record("Option", captions[i], i == result ? "on" : "off");
            return result;
        }
        internal static Rect DoWindow(int id, Rect rect, WindowFunction func, GUIContent title) {
            GUIRecorder.Record("Window", title == null ? "" : title.Caption, null);
            GUILayoutUtility.BeginArea(rect);
            if (func != null) func(id);
            GUILayoutUtility.EndArea();
            return rect;
        }

        /// <summary>
        /// The position rect and any style are ignored, so the control is neither placed nor sized
        /// here, unlike Unity, which draws it inside that rect with the style.
        /// </summary>
        public static void Label(Rect position, string text) { DoLabel("Label", C(text)); }
        public static void Label(Rect position, string text, GUIStyle style) { DoLabel("Label", C(text)); }
        public static void Box(Rect position, string text) { DoLabel("Box", C(text)); }
        public static void Box(Rect position, Texture image) { DoLabel("Box", C(image)); }
        public static void Box(Rect position, string text, GUIStyle style) { DoLabel("Box", C(text)); }
        public static bool Button(Rect position, string text) { return DoButton("Button", C(text)); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return DoButton("Button", C(image)); }

        /// <summary>Records the title, then calls func(id) at once (in both passes), its layout starting at the rect's corner.</summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return DoWindow(id, clientRect, func, C(text)); }
        /// <summary>
        /// The style is ignored and the rect comes back exactly as given, whereas Unity draws the
        /// window with the style and returns its rect after any dragging.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return DoWindow(id, clientRect, func, C(text)); }
        /// <summary>
        /// Both bodies are empty, so the window order never changes, unlike Unity, which moves the
        /// window to the front or back of the drawing order.
        /// </summary>
        public static void BringWindowToFront(int windowID) { }
        public static void BringWindowToBack(int windowID) { }

        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
    }

    public static class GUIUtility {
        /// <summary>
        /// Empty in this stub, so later controls are not rotated, unlike Unity, which rotates
        /// GUI.matrix around the pivot point.
        /// </summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
    }
}
