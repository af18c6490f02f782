using UnityEngine;

/// <summary>
/// Marks the player's own camera, so that scripts which switch other cameras on (cutscenes) can
/// find it and switch it back on. Player adds it to Camera.main when the level has none.
/// </summary>
public class MainCamera : MonoBehaviour {

    private static MainCamera _instance = null;

    private void OnDestroy() {
        _instance = null;
    }

    public static MainCamera Get {
        get {
            if (_instance == null)
                _instance = FindObjectOfType(typeof(MainCamera)) as MainCamera;
            return _instance;
        }
    }
}
