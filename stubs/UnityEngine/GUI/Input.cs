// Stand-in for UnityEngine.Input: keys, mouse, joystick buttons and axes, set through the hooks below and applied on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public static class Input {
        enum Op { Press, Hold, Release }
        static readonly List<KeyValuePair<KeyCode, Op>> queued = new List<KeyValuePair<KeyCode, Op>>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressedOnly = new HashSet<KeyCode>();   // go up on the frame after they went down
        static readonly List<KeyCode> downOrder = new List<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, KeyCode> names;
        static Vector3 mouse, lastMouse;

        // ---- hooks for the start and the tests ----
        /// <summary>The key goes down on the next frame, for that one frame, and up on the frame after.</summary>
        public static void Press(KeyCode key) { queued.Add(new KeyValuePair<KeyCode, Op>(key, Op.Press)); }
        /// <summary>The key goes down on the next frame and stays held until Release.</summary>
        public static void Hold(KeyCode key) { queued.Add(new KeyValuePair<KeyCode, Op>(key, Op.Hold)); }
        /// <summary>The key goes up on the next frame.</summary>
        public static void Release(KeyCode key) { queued.Add(new KeyValuePair<KeyCode, Op>(key, Op.Release)); }
        public static void PressMouse(int button) { Press(KeyCode.Mouse0 + button); }
        public static void HoldMouse(int button) { Hold(KeyCode.Mouse0 + button); }
        public static void ReleaseMouse(int button) { Release(KeyCode.Mouse0 + button); }
        /// <summary>Screen pixels, origin at the bottom left, as Input.mousePosition reports them.</summary>
        public static void SetMousePosition(Vector3 position) { mouse = position; }
        /// <summary>An axis value that lasts until set again ("Mouse X", "JoyAxisX", "Horizontal", ...).</summary>
        public static void SetAxis(string name, float value) { axes[name] = value; }
        /// <summary>Maps a virtual button name (the project's input settings) to keys.</summary>
        public static void SetButton(string name, params KeyCode[] keys) { buttons[name] = keys; }

        /// <summary>A KeyCode from its enum name (any case) or its Unity name ("space", "left shift", "a", "1",
        /// "[+]", "mouse 0", "joystick button 7"); KeyCode.None when unknown.</summary>
        public static KeyCode ParseKey(string name) {
            if (name == null) return KeyCode.None;
            string n = name.Trim();
            KeyCode k;
            if (Names.TryGetValue(n.ToLowerInvariant(), out k)) return k;
            if (n.Length > 0 && (char.IsLetter(n[0])) && Enum.TryParse(n, true, out k)) return k;
            return KeyCode.None;
        }

        static Dictionary<string, KeyCode> Names {
            get {
                if (names != null) return names;
                var d = new Dictionary<string, KeyCode>();
                for (int i = 0; i < 26; i++) d[((char)('a' + i)).ToString()] = KeyCode.A + i;
                for (int i = 0; i < 10; i++) { d[i.ToString()] = KeyCode.Alpha0 + i; d["[" + i + "]"] = KeyCode.Keypad0 + i; }
                for (int i = 1; i <= 15; i++) d["f" + i] = KeyCode.F1 + i - 1;
                for (int i = 0; i < 7; i++) d["mouse " + i] = KeyCode.Mouse0 + i;
                for (int i = 0; i < 20; i++) {
                    d["joystick button " + i] = KeyCode.JoystickButton0 + i;
                    for (int j = 1; j <= 8; j++) d["joystick " + j + " button " + i] = KeyCode.JoystickButton0 + 20 * j + i;
                }
                string[] words = { "backspace", "tab", "clear", "return", "pause", "escape", "space", "delete", "up", "down", "right", "left",
                    "insert", "home", "end", "page up", "page down", "numlock", "caps lock", "scroll lock", "right shift", "left shift",
                    "right ctrl", "left ctrl", "right alt", "left alt", "right cmd", "left cmd", "left super", "right super", "alt gr",
                    "help", "print", "sys req", "break", "menu", "enter", "[.]", "[/]", "[*]", "[-]", "[+]", "[=]" };
                KeyCode[] codes = { KeyCode.Backspace, KeyCode.Tab, KeyCode.Clear, KeyCode.Return, KeyCode.Pause, KeyCode.Escape, KeyCode.Space,
                    KeyCode.Delete, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.Insert, KeyCode.Home,
                    KeyCode.End, KeyCode.PageUp, KeyCode.PageDown, KeyCode.Numlock, KeyCode.CapsLock, KeyCode.ScrollLock, KeyCode.RightShift,
                    KeyCode.LeftShift, KeyCode.RightControl, KeyCode.LeftControl, KeyCode.RightAlt, KeyCode.LeftAlt, KeyCode.RightCommand,
                    KeyCode.LeftCommand, KeyCode.LeftWindows, KeyCode.RightWindows, KeyCode.AltGr, KeyCode.Help, KeyCode.Print, KeyCode.SysReq,
                    KeyCode.Break, KeyCode.Menu, KeyCode.KeypadEnter, KeyCode.KeypadPeriod, KeyCode.KeypadDivide, KeyCode.KeypadMultiply,
                    KeyCode.KeypadMinus, KeyCode.KeypadPlus, KeyCode.KeypadEquals };
                for (int i = 0; i < words.Length; i++) d[words[i]] = codes[i];
                foreach (KeyCode k in new[] { KeyCode.Exclaim, KeyCode.DoubleQuote, KeyCode.Hash, KeyCode.Dollar, KeyCode.Ampersand, KeyCode.Quote,
                    KeyCode.LeftParen, KeyCode.RightParen, KeyCode.Asterisk, KeyCode.Plus, KeyCode.Comma, KeyCode.Minus, KeyCode.Period, KeyCode.Slash,
                    KeyCode.Colon, KeyCode.Semicolon, KeyCode.Less, KeyCode.Equals, KeyCode.Greater, KeyCode.Question, KeyCode.At,
                    KeyCode.LeftBracket, KeyCode.Backslash, KeyCode.RightBracket, KeyCode.Caret, KeyCode.Underscore, KeyCode.BackQuote })
                    d[((char)(int)k).ToString()] = k;
                return names = d;
            }
        }

        // ---- the frame ----
        internal static void BeginFrame() {
            down.Clear(); up.Clear(); downOrder.Clear();
            foreach (KeyCode k in pressedOnly) if (held.Remove(k)) up.Add(k);
            pressedOnly.Clear();
            foreach (var q in queued) {
                KeyCode k = q.Key;
                if (q.Value == Op.Release) { if (held.Remove(k)) up.Add(k); pressedOnly.Remove(k); continue; }
                if (held.Add(k)) { down.Add(k); downOrder.Add(k); }
                if (q.Value == Op.Press && down.Contains(k)) pressedOnly.Add(k); else pressedOnly.Remove(k);
            }
            queued.Clear();
        }
        internal static void EndFrame() { lastMouse = mouse; }
        internal static void ResetAll() {
            queued.Clear(); held.Clear(); down.Clear(); up.Clear(); pressedOnly.Clear(); downOrder.Clear(); axes.Clear(); buttons.Clear();
            mouse = lastMouse = Vector3.zero;
            GUIRecorder.ResetAll();
        }
        /// <summary>The first key that went down this frame, not a modifier or mouse button, for Event.current.keyCode.</summary>
        internal static KeyCode FirstKeyDown {
            get { return downOrder.FirstOrDefault(k => (k < KeyCode.RightShift || k > KeyCode.LeftCommand) && (k < KeyCode.Mouse0 || k > KeyCode.Mouse6)); }
        }
        internal static bool MouseDragged { get { return mouse != lastMouse && held.Any(k => k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6); } }
        internal static Vector2 MouseDelta { get { return new Vector2(mouse.x - lastMouse.x, lastMouse.y - mouse.y); } }

        // ---- the API the scripts call ----
        // JoystickButtonN stands for button N of any pad, as in Unity.
        static bool Test(HashSet<KeyCode> set, KeyCode k) {
            if (set.Contains(k)) return true;
            if (k >= KeyCode.JoystickButton0 && k <= KeyCode.JoystickButton19)
                for (int j = 1; j <= 8; j++) if (set.Contains(k + 20 * j)) return true;
            return false;
        }
        static KeyCode Named(string name) {
            KeyCode k;
            if (name == null || !Names.TryGetValue(name.Trim().ToLowerInvariant(), out k)) throw new ArgumentException("Input Key named: " + name + " is unknown");
            return k;
        }
        public static bool GetKey(KeyCode key) { return Test(held, key); }
        public static bool GetKeyDown(KeyCode key) { return Test(down, key); }
        public static bool GetKeyUp(KeyCode key) { return Test(up, key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Named(name)); }
        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition { get { return mouse; } }
        public static string[] GetJoystickNames() { return new string[0]; }

        // Unity's default buttons; the project's own ones come from SetButton. Unknown names are never pressed.
        static KeyCode[] ButtonKeys(string name) {
            KeyCode[] keys;
            if (buttons.TryGetValue(name, out keys)) return keys;
            switch (name) {
                case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
                case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
                case "Fire3": return new[] { KeyCode.LeftCommand, KeyCode.Mouse2 };
                case "Jump": return new[] { KeyCode.Space };
                case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.JoystickButton0 };
                case "Cancel": return new[] { KeyCode.Escape, KeyCode.JoystickButton1 };
                default: return new KeyCode[0];
            }
        }
        public static bool GetButton(string name) { return ButtonKeys(name).Any(GetKey); }

        /// <summary>Horizontal and Vertical follow the held W/A/S/D and arrow keys plus any value set for them;
        /// every other axis is the value last set for it. No smoothing.</summary>
        public static float GetAxis(string name) {
            float v;
            axes.TryGetValue(name, out v);
            if (string.Equals(name, "Horizontal", StringComparison.OrdinalIgnoreCase)) v += Keys(KeyCode.D, KeyCode.RightArrow) - Keys(KeyCode.A, KeyCode.LeftArrow);
            else if (string.Equals(name, "Vertical", StringComparison.OrdinalIgnoreCase)) v += Keys(KeyCode.W, KeyCode.UpArrow) - Keys(KeyCode.S, KeyCode.DownArrow);
            else return v;
            return Mathf.Clamp(v, -1f, 1f);
        }
        static float Keys(KeyCode a, KeyCode b) { return held.Contains(a) || held.Contains(b) ? 1f : 0f; }
    }
}
