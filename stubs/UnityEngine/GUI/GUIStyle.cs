// Stand-in for UnityEngine.GUIStyle, GUIStyleState, RectOffset and the text layout enums: plain values that nothing draws.
using System;

namespace UnityEngine {
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }

    [Serializable]
    public class RectOffset {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        internal RectOffset Copy() { return new RectOffset(left, right, top, bottom); }
    }

    [Serializable]
    public class GUIStyleState {
        public Texture2D background;
        public Color textColor = Color.black;
        internal GUIStyleState Copy() { return new GUIStyleState { background = background, textColor = textColor }; }
    }

    [Serializable]
    public class GUIStyle {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState();
        public RectOffset padding = new RectOffset();
        public int fontSize;
        public TextAnchor alignment;
        public bool wordWrap, stretchWidth = true;
        public ImagePosition imagePosition;
        public Vector2 contentOffset;
        public float fixedWidth, fixedHeight;

        public GUIStyle() { }
        public GUIStyle(GUIStyle other) {
            if (other == null) return;
            name = other.name;
            normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy();
            onNormal = other.onNormal.Copy(); onHover = other.onHover.Copy(); onActive = other.onActive.Copy();
            padding = other.padding.Copy(); fontSize = other.fontSize; alignment = other.alignment;
            wordWrap = other.wordWrap; stretchWidth = other.stretchWidth; imagePosition = other.imagePosition; contentOffset = other.contentOffset;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
        }
        internal GUIStyle(string name) { this.name = name; }

        /// <summary>A fresh empty style each time, so a caller's changes stay its own.</summary>
        public static GUIStyle none { get { return new GUIStyle("none"); } }
        public override string ToString() { return "GUIStyle '" + name + "'"; }
    }
}
