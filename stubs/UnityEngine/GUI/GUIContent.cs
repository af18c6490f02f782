// Stand-in for UnityEngine.GUIContent (a control's text, image and tooltip) and UnityEngine.Font.
using System;

namespace UnityEngine {
    [Serializable]
    public class GUIContent {
        public string text = "", tooltip = "";
        public Texture image;
        internal bool imageOnly;   // made from a texture alone: shown as an image even when the texture is missing
        public GUIContent(string text) : this(text, null, "") { }
        public GUIContent(Texture image) : this("", image, "") { }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text ?? ""; this.image = image; this.tooltip = tooltip ?? ""; }

        /// <summary>What the recorder shows for it: the text, else for an image its tooltip, its name, or "[image]".</summary>
        internal string Caption {
            get {
                if (!string.IsNullOrEmpty(text)) return text;
                if (imageOnly || !ReferenceEquals(image, null)) return !string.IsNullOrEmpty(tooltip) ? tooltip : image ? "[" + image.name + "]" : "[image]";
                return "";
            }
        }
        public override string ToString() { return text; }
    }

    public class Font : Object { }
}
