// The GUI stand-in's record of the screen: each frame's Repaint pass lists OnGUI's controls; Click/Type/Set queue values for the next frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine {
    public class GUIControl {
        public int Index;
        public string Kind;      // Label, Box, Window, Button, RepeatButton, Toggle, TextField, TextArea, Slider, Option
        public string Caption;
        public string Value;     // null for Label, Box, Window and buttons; "on"/"off" for Toggle and Option
        public bool Enabled;
        public override string ToString() {
            return "[" + Index + "] " + Kind + ": " + GUIRecorder.Norm(Caption) + (Value != null ? " = " + Value : "") + (Enabled ? "" : " (disabled)");
        }
    }

    public static class GUIRecorder {
        // A queued action, found again on the next frame by kind, caption and how many controls of that
        // kind and caption came before it in the pass (its Index when both passes draw alike).
        internal sealed class Action {
            public string Kind, Caption, Value;
            public int Occurrence;
            public bool Click, Fired, SeenInClickPass;
        }

        /// <summary>The pass in which a clicked button returns true (Layout: the Repaint pass then records the
        /// state after the click). A button that is not drawn in that pass fires in the later pass instead.</summary>
        public static EventType ClickPass = EventType.MouseUp;
        /// <summary>Whether this frame has a queued click, so the frame runs a MouseUp pass between Layout and Repaint.</summary>
        internal static bool HasClick { get { return active.Any(a => a.Click); } }

        static readonly List<Action> queued = new List<Action>();
        static List<Action> active = new List<Action>();
        static readonly Dictionary<string, int> counts = new Dictionary<string, int>();
        static List<GUIControl> building = new List<GUIControl>();
        static IList<GUIControl> last = new List<GUIControl>().AsReadOnly();
        static EventType pass;
        static bool inPass;

        /// <summary>The last completed frame's record.</summary>
        public static IList<GUIControl> Controls { get { return last; } }

        static bool Clickable(GUIControl c) { return c.Kind == "Button" || c.Kind == "RepeatButton" || c.Kind == "Toggle" || c.Kind == "Option"; }
        internal static string Norm(string s) { return Regex.Replace(s ?? "", @"\s+", " ").Trim(); }
        static GUIControl At(int index) { return last.FirstOrDefault(c => c.Index == index); }

        /// <summary>Queues a click for the next frame on the control numbered so, else on the first button, toggle or
        /// selection option whose caption equals it (any case, runs of white space as one space, an image's [name]
        /// without its brackets). False if none.</summary>
        public static bool Click(string captionOrNumber) {
            int n;
            GUIControl c = null;
            if (int.TryParse((captionOrNumber ?? "").Trim(), out n)) c = At(n);
            if (c == null || !Clickable(c))
                c = last.FirstOrDefault(x => Clickable(x) && string.Equals(Norm(x.Caption).Trim('[', ']'), Norm(captionOrNumber).Trim('[', ']'), StringComparison.OrdinalIgnoreCase));
            if (c == null) return false;
            if (c.Kind == "Toggle") Queue(c, c.Value == "on" ? "off" : "on", false);
            else if (c.Kind == "Option") Queue(c, "on", false);
            else Queue(c, null, true);
            return true;
        }

        /// <summary>Text field or text area N returns this text on the next frame.</summary>
        public static bool Type(int index, string text) {
            GUIControl c = At(index);
            if (c == null || (c.Kind != "TextField" && c.Kind != "TextArea")) return false;
            Queue(c, text ?? "", false);
            return true;
        }

        /// <summary>Control N returns this value on the next frame: a toggle "on"/"off"/"true"/"false", a slider a
        /// number, a selection option "on", a text field its text.</summary>
        public static bool Set(int index, string value) {
            GUIControl c = At(index);
            if (c == null || value == null) return false;
            string v = value.Trim().ToLowerInvariant();
            float f;
            switch (c.Kind) {
                case "Toggle":
                    if (v == "on" || v == "true" || v == "1") v = "on";
                    else if (v == "off" || v == "false" || v == "0") v = "off";
                    else return false;
                    break;
                case "Option":
                    if (v != "on" && v != "true" && v != "1") return false;
                    v = "on";
                    break;
                case "Slider":
                    if (!float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return false;
                    v = f.ToString("R", CultureInfo.InvariantCulture);
                    break;
                case "TextField": case "TextArea": v = value; break;
                default: return false;
            }
            Queue(c, v, false);
            return true;
        }

        static void Queue(GUIControl c, string value, bool click) {
            int before = last.Count(x => x.Index < c.Index && x.Kind == c.Kind && x.Caption == c.Caption);
            queued.Add(new Action { Kind = c.Kind, Caption = c.Caption, Occurrence = before, Value = value, Click = click });
        }

        /// <summary>One line per control of the last record: "[N] Kind: caption = value".</summary>
        public static string Describe() {
            var sb = new StringBuilder();
            foreach (GUIControl c in last) sb.AppendLine(c.ToString());
            return sb.ToString();
        }

        // ---- driven by Engine.Frame ----
        internal static void BeginFrame() {
            active = new List<Action>(queued);
            queued.Clear();
            building = new List<GUIControl>();
        }
        internal static void BeginPass(EventType p) {
            pass = p;
            inPass = true;
            counts.Clear();
            Event.BeginPass(p);
            GUI.BeginPass();
        }
        internal static void EndFrame() {
            last = building.AsReadOnly();
            active = new List<Action>();
            inPass = false;
        }
        internal static void ResetAll() {
            queued.Clear(); active = new List<Action>(); counts.Clear();
            building = new List<GUIControl>(); last = building.AsReadOnly(); inPass = false;
            GUI.ResetAll();
        }

        // ---- used by the controls ----
        /// <summary>The action queued for this control (null if none or while GUI.enabled is false). Every control
        /// that can take one calls this once per pass, in drawing order.</summary>
        internal static Action Find(string kind, string caption) {
            string key = kind + "\n" + caption;
            int n;
            counts.TryGetValue(key, out n);
            counts[key] = n + 1;
            if (!inPass || !GUI.enabled) return null;
            Action a = active.LastOrDefault(x => x.Kind == kind && x.Caption == caption && x.Occurrence == n);
            if (a != null && pass == ClickPass) a.SeenInClickPass = true;
            return a;
        }
        /// <summary>True in exactly one pass of the frame for a queued click.</summary>
        internal static bool Fire(Action a) {
            if (a == null || !a.Click || a.Fired) return false;
            if (pass != ClickPass && !(Order(pass) > Order(ClickPass) && !a.SeenInClickPass)) return false;
            a.Fired = true;
            return true;
        }
        static int Order(EventType t) { return t == EventType.Layout ? 0 : t == EventType.Repaint ? 2 : 1; }

        internal static void Record(string kind, string caption, string value) {
            if (!inPass || pass != EventType.Repaint) return;
            building.Add(new GUIControl { Index = building.Count + 1, Kind = kind, Caption = caption ?? "", Value = value, Enabled = GUI.enabled });
        }
    }
}
