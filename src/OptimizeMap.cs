/*
 * Shows or hides every child object depending on whether the player stands inside a world-space
 * box. The box is also drawn as a wire cube in the editor.
 */
using UnityEngine;

public class OptimizeMap : MonoBehaviour {
	Transform[] forms;
	public Vector3 size = new Vector3(10,10,10);
	public Vector3 center = new Vector3(10,10,10);
	bool isActive = true;

	void Start(){
		// The result includes this object's own transform, which both loops skip so the root never
		// deactivates itself.
		forms = GetComponentsInChildren<Transform>();
	}
	
	
	
	void Update(){
		if (!Player.Get) return;
		Bounds b = new Bounds(center, size);
		if (b.Contains(Player.Get.transform.position)){
			foreach(Transform t in forms){
				if (t.transform != transform){
					t.gameObject.SetActive(true);
				}
			}
			isActive = true;
		}
		else if (isActive)
		{
			foreach(Transform t in forms){
				if (t.transform != transform){
					t.gameObject.SetActive(false);
				}
			}
			isActive = false;
		}


	}
	void OnDrawGizmos() {
		Gizmos.DrawWireCube(center, size);
	}
}
