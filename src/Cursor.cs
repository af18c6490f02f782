using UnityEngine;

/// <summary>
/// The mouse pointer: shown and free in menus and open windows, hidden and locked to the centre
/// while playing. HUD.cursorVisible (the drawn crosshair) is left to its own callers; MouseLook
/// only draws it while the mouse is locked, so it disappears with Show on its own.
/// </summary>
public class Cursor : MonoBehaviour {

    private static Cursor _instance = null;

    private void OnDestroy() {
        _instance = null;
    }

    public static Cursor Get {
        get {
            if (_instance == null)
                _instance = FindObjectOfType(typeof(Cursor)) as Cursor;
            return _instance;
        }
    }

    public void Show() {
        Screen.lockCursor = false;
        Screen.showCursor = true;
    }

    public void Hide() {
        Screen.lockCursor = true;
        Screen.showCursor = false;
    }

    /// <summary>
    /// true shows the pointer (a window opened), false hides it again (back to play).
    /// </summary>
    public void Toggle(bool visible) {
        if (visible)
            Show();
        else
            Hide();
    }
}
