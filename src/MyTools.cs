using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts.
/// </summary>
public static class MyTools
{
	/// <summary>
	/// Longest gap between two clicks, in seconds, that still makes a double click.
	/// </summary>
	const float doubleClickTime = 0.3f;
	static float lastClick = -1f;
	
	/// <summary>
	/// Puts the object and all its descendants on the named layer.
	/// </summary>
	public static void SetLayerRecursiverly(GameObject go, string layerName){
		go.layer = LayerMask.NameToLayer(layerName);
		foreach(Transform child in go.transform)
			SetLayerRecursiverly(child.gameObject, layerName);
	}
	
	/// <summary>
	/// Activates or deactivates the object and each of its descendants.
	/// </summary>
	public static void SetActiveRecursively(GameObject go, bool state){
		go.SetActive(state);
		foreach(Transform child in go.transform)
			SetActiveRecursively(child.gameObject, state);
	}
	
	/// <summary>
	/// True on the frame the left mouse button goes down a second time within doubleClickTime of
	/// the first; a third click starts a new pair. Real time is used so a paused game still
	/// counts. Call it once a frame.
	/// </summary>
	public static bool DoubleClick(){
		if(Input.GetMouseButtonDown(0)){
			if(lastClick >= 0f && Time.realtimeSinceStartup - lastClick <= doubleClickTime){
				lastClick = -1f;
				return true;
			}
			lastClick = Time.realtimeSinceStartup;
		}
		return false;
	}
	
	/// <summary>
	/// Length of the path along its corners; 0 for a path with fewer than two corners.
	/// </summary>
	public static float PathLength(NavMeshPath path){
		float length = 0f;
		for(int i = 1; i < path.corners.Length; i++)
			length += Vector3.Distance(path.corners[i - 1], path.corners[i]);
		return length;
	}
}
