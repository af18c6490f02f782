// Stand-in for UnityEngine.GUISkin: the named styles, looked up by name (any case) among the built-in ones and customStyles.
using System;
using System.Linq;

namespace UnityEngine {
    public class GUISkin : Object {
        public GUIStyle box = new GUIStyle("box"), label = new GUIStyle("label"), button = new GUIStyle("button"), toggle = new GUIStyle("toggle");
        public GUIStyle window = new GUIStyle("window"), textField = new GUIStyle("textfield"), textArea = new GUIStyle("textarea");
        public GUIStyle horizontalSlider = new GUIStyle("horizontalslider"), horizontalSliderThumb = new GUIStyle("horizontalsliderthumb");
        public GUIStyle verticalSlider = new GUIStyle("verticalslider"), verticalSliderThumb = new GUIStyle("verticalsliderthumb");
        public GUIStyle horizontalScrollbar = new GUIStyle("horizontalscrollbar"), verticalScrollbar = new GUIStyle("verticalscrollbar");
        public GUIStyle scrollView = new GUIStyle("scrollview");
        public GUIStyle[] customStyles = new GUIStyle[0];

        GUIStyle[] All {
            get {
                return new[] { box, label, button, toggle, window, textField, textArea, horizontalSlider, horizontalSliderThumb, verticalSlider,
                    verticalSliderThumb, horizontalScrollbar, verticalScrollbar, scrollView }.Concat(customStyles ?? new GUIStyle[0]).ToArray();
            }
        }
        /// <summary>The style of that name, or null.</summary>
        public GUIStyle FindStyle(string styleName) {
            return All.FirstOrDefault(s => s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>The style of that name; a missing one logs a warning and gives an empty style, as Unity does.</summary>
        public GUIStyle GetStyle(string styleName) {
            GUIStyle s = FindStyle(styleName);
            if (s != null) return s;
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "' " + (Event.current != null ? Event.current.type.ToString() : ""));
            return GUIStyle.none;
        }
    }
}
