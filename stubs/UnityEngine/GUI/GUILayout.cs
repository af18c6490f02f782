// Stand-in for UnityEngine.GUILayout, GUILayoutOption and GUILayoutUtility: GUI's controls with a plain layout, so GetLastRect gives where a control sits.
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GUILayoutOption {
        internal readonly string kind;
        internal readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    // The layout is made as the controls come, in one go (screen coordinates): a control takes its Width/Height options,
    // else its style's fixed size, else 8 pixels a character (100 with no text) by 20; it goes down a vertical group or
    // along a horizontal one. An area or a window starts a group at its corner; a scroll view's contents move by minus
    // the scroll position; Space adds its pixels, FlexibleSpace nothing. A group's Width/Height options fix its size.
    public static class GUILayoutUtility {
        sealed class Group { public bool horizontal, area; public Vector2 next; public float width, height, fixedWidth, fixedHeight; }
        static readonly Stack<Group> groups = new Stack<Group>();
        static Rect last;
        public static Rect GetLastRect() { return last; }

        // Before each OnGUI call: the screen as one vertical area.
        internal static void Reset() { groups.Clear(); last = new Rect(); BeginArea(new Rect()); }
        static Group Top { get { if (groups.Count == 0) Reset(); return groups.Peek(); } }
        static float Option(GUILayoutOption[] options, string kind) {
            float v = 0f;
            if (options != null) foreach (GUILayoutOption o in options) if (o != null && o.kind == kind) v = o.value;
            return v;
        }
        static Rect Place(Group g, float w, float h) {
            Rect r = new Rect(g.next.x, g.next.y, w, h);
            if (g.horizontal) { g.next.x += w; g.width += w; g.height = Mathf.Max(g.height, h); }
            else { g.next.y += h; g.height += h; g.width = Mathf.Max(g.width, w); }
            return r;
        }
        internal static void Control(string text, GUIStyle style, GUILayoutOption[] options) {
            float w = Option(options, "Width"), h = Option(options, "Height");
            if (w <= 0f) w = style != null && style.fixedWidth > 0f ? style.fixedWidth : string.IsNullOrEmpty(text) ? 100f : 8f * text.Length;
            if (h <= 0f) h = style != null && style.fixedHeight > 0f ? style.fixedHeight : 20f;
            last = Place(Top, w, h);
        }
        internal static void Space(float pixels) { Group g = Top; Place(g, g.horizontal ? pixels : 0f, g.horizontal ? 0f : pixels); }
        internal static void Begin(bool horizontal, GUILayoutOption[] options, Vector2 scroll) {
            groups.Push(new Group { horizontal = horizontal, next = Top.next - scroll, fixedWidth = Option(options, "Width"), fixedHeight = Option(options, "Height") });
        }
        internal static void End() {
            if (groups.Count < 2 || Top.area) return;
            Group g = groups.Pop();
            last = Place(Top, g.fixedWidth > 0f ? g.fixedWidth : g.width, g.fixedHeight > 0f ? g.fixedHeight : g.height);
        }
        internal static void BeginArea(Rect r) { groups.Push(new Group { area = true, next = new Vector2(r.x, r.y) }); }
        // Closes the area with whatever groups were left open in it.
        internal static void EndArea() { while (groups.Count > 1 && !groups.Pop().area) { } }
    }

    public static class GUILayout {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MinWidth(float width) { return new GUILayoutOption("MinWidth", width); }
        public static GUILayoutOption MaxWidth(float width) { return new GUILayoutOption("MaxWidth", width); }
        public static GUILayoutOption MaxHeight(float height) { return new GUILayoutOption("MaxHeight", height); }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.DoLabel("Label", L(GUI.C(text), null, options)); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Label", L(GUI.C(text), style, options)); }
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Label", L(GUI.C(image), style, options)); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.DoLabel("Box", L(GUI.C(text), null, options)); }
        public static void Box(Texture image, params GUILayoutOption[] options) { GUI.DoLabel("Box", L(GUI.C(image), null, options)); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Box", L(GUI.C(text), style, options)); }
        public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Box", L(GUI.C(image), style, options)); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.DoButton("Button", L(GUI.C(text), null, options)); }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return GUI.DoButton("Button", L(GUI.C(image), null, options)); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton("Button", L(GUI.C(text), style, options)); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.DoToggle(value, L(GUI.C(text), null, options)); }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoToggle(value, L(GUI.C(text), style, options)); }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUI.DoText("TextField", L(text, null, options), maxLength); }
        public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.DoText("TextArea", L(text, null, options), -1); }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return GUI.DoSlider(L(value, null, options), leftValue, rightValue); }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return GUI.DoGrid(L(selected, null, options), GUI.C(texts)); }

        // Lays the control out in the current group and hands its value on.
        static GUIContent L(GUIContent content, GUIStyle style, GUILayoutOption[] options) { GUILayoutUtility.Control(content == null ? "" : content.text, style, options); return content; }
        static T L<T>(T value, GUIStyle style, GUILayoutOption[] options) { GUILayoutUtility.Control("", style, options); return value; }

        /// <summary>Records the title, then calls func(id) at once (in both passes); returns the rect given.</summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { return GUI.DoWindow(id, screenRect, func, GUI.C(text)); }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoWindow(id, screenRect, func, GUI.C(text)); }

        // A group or area given a text shows it as a box, so that text is recorded as one. Groups and areas lay out as GUILayoutUtility says.
        public static void BeginHorizontal(params GUILayoutOption[] options) { GUILayoutUtility.Begin(true, options, Vector2.zero); }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { GUILayoutUtility.Begin(true, options, Vector2.zero); }
        public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Box", GUI.C(text)); GUILayoutUtility.Begin(true, options, Vector2.zero); }
        public static void EndHorizontal() { GUILayoutUtility.End(); }
        public static void BeginVertical(params GUILayoutOption[] options) { GUILayoutUtility.Begin(false, options, Vector2.zero); }
        public static void EndVertical() { GUILayoutUtility.End(); }
        public static void BeginArea(Rect screenRect) { GUILayoutUtility.BeginArea(screenRect); }
        public static void BeginArea(Rect screenRect, Texture image) { GUILayoutUtility.BeginArea(screenRect); }
        public static void EndArea() { GUILayoutUtility.EndArea(); }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { GUILayoutUtility.Begin(false, options, scrollPosition); return scrollPosition; }
        public static void EndScrollView() { GUILayoutUtility.End(); }
        public static void Space(float pixels) { GUILayoutUtility.Space(pixels); }
        public static void FlexibleSpace() { }
    }
}
