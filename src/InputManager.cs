using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// The game's named buttons, each bound to one key the player can change in the CONTROLS tab of
/// the options. The scripts ask by name (MainGame.Get.input.GetButtonDown("Map")); a name that is
/// not bound (ItemHandler asks "" past the fifth hotkey) is never pressed and has no key.
/// The bindings travel with the profile through Save and Load.
/// </summary>
public class InputManager : MonoBehaviour {

    // The default keys, in the order the CONTROLS tab lists them. The tutorial and the prompts
    // name them: [E] picks up, [G] holsters, [I] inventory, [C] skills, [M] map, [Q] mission log,
    // [RMOUSE] throws.
    private static readonly string[] defaultNames = {
        "Forward", "Back", "Left", "Right", "Run", "Sneak",
        "USE", "Interact1", "Interact2", "Interact3", "Interact4", "Interact5",
        "Select", "Throw", "Drop", "Holster", "Inventory",
        "Skills", "Skill1", "Skill2", "Skill3", "Skill4", "Skill5", "Skill6",
        "Map", "Log", "Save", "Load"
    };
    private static readonly KeyCode[] defaultKeys = {
        KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.LeftShift, KeyCode.LeftControl,
        KeyCode.E, KeyCode.E, KeyCode.R, KeyCode.F, KeyCode.T, KeyCode.Y,
        KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.X, KeyCode.G, KeyCode.I,
        KeyCode.C, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6,
        KeyCode.M, KeyCode.Q, KeyCode.F5, KeyCode.F9
    };

    private List<string> names = new List<string>(defaultNames);
    private List<KeyCode> keys = new List<KeyCode>(defaultKeys);

    // True while a CONTROLS row waits for its new key. MainMenu's Back closes it first.
    public bool openWindow = false;
    private string waiting = null;

    /// <summary>
    /// A pad counts as attached when the engine reports a joystick with a name.
    /// </summary>
    public bool JoysticAttached {
        get {
            string[] joysticks = Input.GetJoystickNames();
            return joysticks != null && joysticks.Any(o => !string.IsNullOrEmpty(o));
        }
    }

    #region Buttons
    public bool GetButton(string name) {
        int i = names.IndexOf(name);
        return i >= 0 && KeyHeld(keys[i]);
    }

    public bool GetButtonDown(string name) {
        int i = names.IndexOf(name);
        return i >= 0 && KeyDown(keys[i]);
    }

    public bool GetButtonUp(string name) {
        int i = names.IndexOf(name);
        return i >= 0 && KeyUp(keys[i]);
    }

    /// <summary>
    /// The bound key as the prompts show it, e.g. "E" in "PRESS [E] TO USE LIFELINE".
    /// </summary>
    public string GetKey(string name) {
        int i = names.IndexOf(name);
        return i >= 0 ? KeyName(keys[i]) : string.Empty;
    }

    /// <summary>
    /// Draws the bound key as a key cap in the current GUILayout area. Returns whether it is held,
    /// which the callers may ignore.
    /// </summary>
    public bool GetButtonImage(string name) {
        GUIStyle style = new GUIStyle();
        if (HUD.Get)
            style.normal.background = HUD.Get.KeyboardBG;
        style.normal.textColor = Color.white;
        style.alignment = TextAnchor.MiddleCenter;
        string key = GetKey(name);
        GUILayout.Box(key, style, GUILayout.Width(Mathf.Max(30f, key.Length * 10f + 10f)), GUILayout.Height(30f));
        return GetButton(name);
    }

    // Mouse buttons are read as mouse buttons, the rest as keys.
    private static int MouseButton(KeyCode key) {
        if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
            return key - KeyCode.Mouse0;
        return -1;
    }
    private static bool KeyHeld(KeyCode key) {
        int m = MouseButton(key);
        return m >= 0 ? Input.GetMouseButton(m) : Input.GetKey(key);
    }
    private static bool KeyDown(KeyCode key) {
        int m = MouseButton(key);
        return m >= 0 ? Input.GetMouseButtonDown(m) : Input.GetKeyDown(key);
    }
    private static bool KeyUp(KeyCode key) {
        int m = MouseButton(key);
        return m >= 0 ? Input.GetMouseButtonUp(m) : Input.GetKeyUp(key);
    }

    /// <summary>
    /// Alpha1 shows as "1", Mouse0 and Mouse1 as "LMOUSE" and "RMOUSE" like the tutorial texts,
    /// the rest in capitals with their words apart ("LEFT SHIFT").
    /// </summary>
    private static string KeyName(KeyCode key) {
        switch (key) {
            case KeyCode.Mouse0: return "LMOUSE";
            case KeyCode.Mouse1: return "RMOUSE";
            case KeyCode.Mouse2: return "MMOUSE";
        }
        string raw = key.ToString();
        if (raw.StartsWith("Alpha"))
            return raw.Substring(5);
        // Function keys stay whole ("F5"); elsewhere a number is a word of its own ("KEYPAD 5").
        bool functionKey = raw[0] == 'F' && raw.Length <= 3;
        StringBuilder name = new StringBuilder();
        for (int i = 0; i < raw.Length; i++) {
            if (i > 0 && (char.IsUpper(raw[i]) || (char.IsDigit(raw[i]) && !char.IsDigit(raw[i - 1]) && !functionKey)))
                name.Append(' ');
            name.Append(raw[i]);
        }
        return name.ToString().ToUpper();
    }
    #endregion

    #region Setup
    /// <summary>
    /// The CONTROLS tab: one row per button with its key. Clicking a row's key makes it wait for
    /// the next key pressed (Update binds it); Escape or MainMenu's Back leaves it as it was.
    /// </summary>
    public void InputSetup() {
        for (int i = 0; i < names.Count; i++) {
            GUILayout.BeginHorizontal();
            GUILayout.Label(names[i], GUILayout.Width(150));
            string caption = (openWindow && waiting == names[i]) ? "PRESS A KEY" : KeyName(keys[i]);
            if (GUILayout.Button(caption, GUILayout.Width(150))) {
                waiting = names[i];
                openWindow = true;
            }
            GUILayout.EndHorizontal();
        }
    }

    private void Update() {
        if (!openWindow || waiting == null) {
            openWindow = false;
            waiting = null;
            return;
        }
        if (Input.GetKeyDown(KeyCode.Escape)) {
            openWindow = false;
            waiting = null;
            return;
        }
        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode))) {
            if (key == KeyCode.None || !KeyDown(key))
                continue;
            int i = names.IndexOf(waiting);
            if (i >= 0)
                keys[i] = key;
            openWindow = false;
            waiting = null;
            // Kept in the selected profile at once; the profile file takes it on its next save.
            if (MainGame.Get && MainGame.Get.SelectedProfile != null)
                Save(MainGame.Get.SelectedProfile.data.inputdata);
            return;
        }
    }
    #endregion

    #region Profile
    public void Save(InputData data) {
        if (data == null)
            return;
        data.names = new List<string>(names);
        data.keys = keys.Select(o => (int)o).ToList();
    }

    /// <summary>
    /// Takes the saved key of every button it knows; buttons the data lacks (an older profile)
    /// keep theirs.
    /// </summary>
    public void Load(InputData data) {
        if (data == null || data.names == null || data.keys == null)
            return;
        for (int i = 0; i < data.names.Count && i < data.keys.Count; i++) {
            int mine = names.IndexOf(data.names[i]);
            if (mine >= 0 && Enum.IsDefined(typeof(KeyCode), data.keys[i]))
                keys[mine] = (KeyCode)data.keys[i];
        }
        openWindow = false;
        waiting = null;
    }
    #endregion
}
