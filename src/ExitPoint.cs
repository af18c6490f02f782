using UnityEngine;

/// <summary>
/// Empty marker; found by its component or position.
/// </summary>
public class ExitPoint : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
