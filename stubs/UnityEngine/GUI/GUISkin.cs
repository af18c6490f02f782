// Stand-in for UnityEngine.GUISkin: the named styles, looked up by name (any case) among its box, label and button.
using System;
using System.Linq;

namespace UnityEngine {
    public class GUISkin : Object {
        public GUIStyle box = new GUIStyle("box"), label = new GUIStyle("label"), button = new GUIStyle("button");

        GUIStyle[] All { get { return new[] { box, label, button }; } }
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
