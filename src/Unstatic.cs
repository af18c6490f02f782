using UnityEngine;

public class Unstatic : MonoBehaviour {
	// Use this for initialization
	void Awake () {
        // Static objects cannot be moved at runtime, so the flag is cleared before anything else
        // runs.
        if (gameObject.isStatic) gameObject.isStatic = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
