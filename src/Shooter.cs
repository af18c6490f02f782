/*
 * Spawns one ammo object from a prefab at a stored pose, calls its throw-arc drawing each frame
 * while loaded, then on Shoot enables its force and physics and releases it. Load must come before
 * Shoot, and ResetTarget copies this transform's pose for the next spawn.
 */
using UnityEngine;

public class Shooter : MonoBehaviour {
	public GameObject InstantiatePrefab;
	public Transform obj;
	
	public bool loaded;
	public bool activateChildren;

	public Vector3 ammoPos = Vector3.zero;
	public Quaternion ammoRot = Quaternion.identity;

	public void Load () {
		// Repeated loads are ignored until Shoot clears loaded.
		if(!loaded) {
			loaded = true;
			GameObject ammo = Instantiate(InstantiatePrefab,ammoPos,ammoRot) as GameObject;
			obj = ammo.transform;
		}
	}
	
	void Update(){
		if(obj && obj.GetComponent<DrawThrowArc>() && loaded) {
			obj.GetComponent<DrawThrowArc>().OverrideDraw();
		}
	}

	public void ResetTarget () {
		ammoPos = transform.position;
		ammoRot = transform.rotation;
	}
	
	public void Shoot () {
		if(loaded) {
			if(activateChildren) {
				foreach(Transform child in obj.GetComponentsInChildren<Transform>()) {
					child.gameObject.SetActive(true);
				}
			}
			obj.GetComponent<InstantForce>().enabled = true;
			obj.GetComponent<Rigidbody>().isKinematic = false;
			obj = null;
			loaded = false;
		}
	}
}
