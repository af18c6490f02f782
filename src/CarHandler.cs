/*
 * Tracks a car's speed by sampling its position and kills what it drives into fast enough. An
 * enemy is sent to ragdoll or gets a Hit message, and the player explodes, each with an
 * achievement. CarSpawner sets its velocity and deadly force when spawning it.
 */
using UnityEngine;
using System.Collections;

public class CarHandler : MonoBehaviour {

	
	float velocity;
	
	
	float deadlyForce = 5;
	
	
	
	Vector3 oldPos = Vector3.zero;
	
	
	#region Getters/Setters ----->
	public float GetVelocity() {
		return velocity;
	}
	
	public void SetVelocity(float vel) {
		velocity = vel;
	}
	
	public void SetDeadlyForce(float force) {
		deadlyForce = force;
	}
	
	public void SetOldPos(Vector3 oPos) {
		oldPos = oPos;
	}
	#endregion
	
	
	// Use this for initialization
	void Start () {
	oldPos = transform.position;	
	
	StartCoroutine(CalcVel(0.5f));
	
	rigidbody.interpolation = RigidbodyInterpolation.Interpolate;

	BoxCollider parent;
	// Requires the car's collider to be a BoxCollider: it becomes the trigger that fires
	// OnTriggerEnter, while a same-sized solid copy handles physical contact.
	parent = gameObject.collider as BoxCollider;
	BoxCollider child = gameObject.AddComponent<BoxCollider>();
	
	parent.isTrigger = true;
	child.center = parent.center;
	child.size = parent.size;
	child.isTrigger = false;
	
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	// Velocity
	public IEnumerator CalcVel(float interval) {
		
		while(Application.isPlaying) {
	            // Speed is distance over the sample interval: moving 3 units in 0.5 s gives 6.
	            velocity = Vector3.Distance(oldPos, transform.position) / interval;
	            oldPos = transform.position;
			yield return new WaitForSeconds(interval);
		}
		
		
	}
	
	void OnTriggerEnter(Collider col) {
		
		if(velocity < deadlyForce) 
				return;
		
		if(col.transform.root.GetComponent<EnemyScript>()) {  // Hit enemy
			
			if(col.transform.root.GetComponent<EnemyScript>() && col.rigidbody != null) {
					// The push grows with speed: at velocity 15 the direction vector has length 3.
					Vector3 Dir = (col.transform.position - transform.position).normalized * (velocity / 5);
					col.transform.root.GetComponent<EnemyScript>().transform.root.GetComponent<EnemyScript>().DieRagdoll(col.rigidbody, Dir);
			} else {
			col.transform.root.SendMessageUpwards("Hit", SendMessageOptions.DontRequireReceiver);
			}
			
			Achievements.Get.SetAchievement("ACH_SEECAR");
			
		}  else if(col.transform.root.GetComponent<Player>()) { // HIT PLAYER
				
			// A car whose name contains "special" awards a different achievement.
			if(transform.name.Contains("special")) {
				Achievements.Get.SetAchievement("ACH_CARMJ");
			} else {
				Achievements.Get.SetAchievement("ACH_CAR");
			}
			
			col.transform.root.GetComponent<Player>().Explode(transform);

		}
		
		
	}
}
