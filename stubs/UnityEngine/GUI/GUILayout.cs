// Stand-in for UnityEngine.GUILayout, GUILayoutOption and GUILayoutUtility: GUI's controls without layout math (groups, areas, spaces do nothing).
namespace UnityEngine {
    public sealed class GUILayoutOption {
        internal readonly string kind;
        internal readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    public static class GUILayoutUtility {
        public static Rect GetLastRect() { return new Rect(); }
    }

    public static class GUILayout {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MinWidth(float width) { return new GUILayoutOption("MinWidth", width); }
        public static GUILayoutOption MaxWidth(float width) { return new GUILayoutOption("MaxWidth", width); }
        public static GUILayoutOption MinHeight(float height) { return new GUILayoutOption("MinHeight", height); }
        public static GUILayoutOption MaxHeight(float height) { return new GUILayoutOption("MaxHeight", height); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand ? 1f : 0f); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand ? 1f : 0f); }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.DoLabel("Label", GUI.C(text)); }
        public static void Label(Texture image, params GUILayoutOption[] options) { GUI.DoLabel("Label", GUI.C(image)); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.DoLabel("Label", content); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Label", GUI.C(text)); }
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Label", GUI.C(image)); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Label", content); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.DoLabel("Box", GUI.C(text)); }
        public static void Box(Texture image, params GUILayoutOption[] options) { GUI.DoLabel("Box", GUI.C(image)); }
        public static void Box(GUIContent content, params GUILayoutOption[] options) { GUI.DoLabel("Box", content); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Box", GUI.C(text)); }
        public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Box", GUI.C(image)); }
        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Box", content); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.DoButton("Button", GUI.C(text)); }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return GUI.DoButton("Button", GUI.C(image)); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.DoButton("Button", content); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton("Button", GUI.C(text)); }
        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton("Button", GUI.C(image)); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton("Button", content); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.DoToggle(value, GUI.C(text)); }
        public static bool Toggle(bool value, Texture image, params GUILayoutOption[] options) { return GUI.DoToggle(value, GUI.C(image)); }
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return GUI.DoToggle(value, content); }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoToggle(value, GUI.C(text)); }
        public static bool Toggle(bool value, Texture image, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoToggle(value, GUI.C(image)); }
        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoToggle(value, content); }
        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.DoText("TextField", text, -1); }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUI.DoText("TextField", text, maxLength); }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoText("TextField", text, -1); }
        public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoText("TextField", text, maxLength); }
        public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.DoText("TextArea", text, -1); }
        public static string TextArea(string text, int maxLength, params GUILayoutOption[] options) { return GUI.DoText("TextArea", text, maxLength); }
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoText("TextArea", text, -1); }
        public static string TextArea(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoText("TextArea", text, maxLength); }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return GUI.DoSlider(value, leftValue, rightValue); }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options) { return GUI.DoSlider(value, leftValue, rightValue); }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return GUI.DoGrid(selected, GUI.C(texts)); }
        public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, params GUILayoutOption[] options) { return GUI.DoGrid(selected, contents); }
        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoGrid(selected, GUI.C(texts)); }
        public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoGrid(selected, contents); }

        /// <summary>Records the title, then calls func(id) at once (in both passes); returns the rect given.</summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { return GUI.DoWindow(id, screenRect, func, GUI.C(text)); }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, Texture image, params GUILayoutOption[] options) { return GUI.DoWindow(id, screenRect, func, GUI.C(image)); }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, params GUILayoutOption[] options) { return GUI.DoWindow(id, screenRect, func, content); }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoWindow(id, screenRect, func, GUI.C(text)); }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, Texture image, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoWindow(id, screenRect, func, GUI.C(image)); }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoWindow(id, screenRect, func, content); }

        // A group or area given a text shows it as a box, so that text is recorded as one.
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Box", GUI.C(text)); }
        public static void BeginHorizontal(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Box", content); }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Box", GUI.C(text)); }
        public static void BeginVertical(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Box", content); }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, string text) { GUI.DoLabel("Box", GUI.C(text)); }
        public static void BeginArea(Rect screenRect, Texture image) { }
        public static void BeginArea(Rect screenRect, GUIContent content) { GUI.DoLabel("Box", content); }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void BeginArea(Rect screenRect, string text, GUIStyle style) { GUI.DoLabel("Box", GUI.C(text)); }
        public static void BeginArea(Rect screenRect, Texture image, GUIStyle style) { }
        public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style) { GUI.DoLabel("Box", content); }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
    }
}
