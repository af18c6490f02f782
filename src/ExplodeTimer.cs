/*
 * Counts timer down each frame; below zero, MainGame explodes this object once, then the timer
 * disables itself.
 */
using UnityEngine;

public class ExplodeTimer : MonoBehaviour {
	public float timer = 5;
	public float radius = 3;
	void Awake(){
		tag = "Exploder";
	}
	
	void Start () {
	
	}
	
	void Update () {
		timer -= Time.deltaTime;
		
		if(timer < 0){
			MainGame.Get.ExplodeObject(gameObject, false);
			enabled = false;
		}		
	}
}
