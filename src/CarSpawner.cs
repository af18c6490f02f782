/*
 * Keeps at most one car driving from Origin to Destination. Spawn destroys the current car, waits
 * a random time and instantiates a random prefab. FixedUpdate accelerates or brakes the car and
 * respawns it on arrival. Sweeper sets the braking flag when an enemy or the player is ahead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarSpawner : MonoBehaviour {
	
	#region Inspector Settings 
	public List<GameObject> cars = new List<GameObject>();
	
	[Range(0.01f, 40f)]
	public float MaxSpeed = 5.0f;
	
	[Range(0.0001f, 1000)]
	public float AccelSpeed = 5;
	
	[Range(0.0001f, 1000)]
	public float BreakSpeed = 5;
	
	[Range(0.01f, 30f)]
	public float DeadlyForce = 15;
	
	[Range(0f, 100f)]
	public float SpawnInterval = 10;
	
	[Range(0f, 50f)]
	public float SpawnYitter = 10;
	
	public LayerMask EnemyAndPlayerLayer;
	
	public Vector3 Origin;
	public Vector3 Destination;
	
	public float SphereRadius = 1;
	
	
	
	[Range (-3,3)]
	public float AudioPitchMax = 3;
	
	[Range (-3,3)]
	public float AudioPitchMin = 1;
	
	float pitch = 1.0f;
	#endregion
	
	
	
	#region Internal Variables
	float speed;
	bool breaking = false;
	
	GameObject CurrentCar;		// What car is spawned rn. Null if none.
	CarHandler CarHandle;
	
	#endregion
	

	void Start () {
		
	StartCoroutine(Spawn());
	StartCoroutine(Sweeper(0.5f));
		
	}
	
	void FixedUpdate () {
		
		if(!CurrentCar) // current car is null
			return;
		
		if(!breaking) { // Car is not breaking
			// Speed changes per physics step, not per second: with AccelSpeed and MaxSpeed both 5
			// it rises by 1 each step, and it is used directly as the MoveTowards step.
			speed += Mathf.Pow(AccelSpeed / MaxSpeed, 1.02f);
		} else {  // Car is breaking
			speed -= Mathf.Pow(BreakSpeed / MaxSpeed, 1.02f);
		}
		
		speed = Mathf.Clamp(speed, 0.0f, MaxSpeed);
		
			CurrentCar.rigidbody.MovePosition(Vector3.MoveTowards(CurrentCar.transform.position, Destination, (speed)));
		
		
		// Audio Pitch
		if(CurrentCar.audio) {
			// With the default pitch range of 1 to 3, half of MaxSpeed gives pitch 2.
			pitch = Mathf.Lerp(AudioPitchMin, AudioPitchMax, speed/MaxSpeed);
			CurrentCar.audio.pitch = pitch;
		}
		
		
		// Destruction
		if(Vector3.Distance(CurrentCar.transform.position, Destination) < 0.2f) {
			// Spawn clears CurrentCar before its first wait, so the early return above keeps this
			// from firing again until the next car exists.
			StartCoroutine(Spawn());
		}
	}
	
	IEnumerator Spawn() {
		
		if(CurrentCar) {
			Destroy(CurrentCar);
			CurrentCar = null;
		}
		
		// The lower bound is at most 0: interval 10 and jitter 10 give a wait between 0 and 20
		// seconds.
		yield return new WaitForSeconds(Random.Range(Mathf.Min(SpawnInterval - SpawnYitter, 0), SpawnInterval + SpawnYitter));

		if(cars.Count > 0) {
		CurrentCar = Instantiate(cars[Random.Range(0,cars.Count)], Origin, Quaternion.identity) as GameObject;
		
		CurrentCar.transform.position = Origin;
		CurrentCar.transform.LookAt(Destination);
		
		CarHandle = CurrentCar.GetComponent<CarHandler>();
		
		if(!CarHandle) {
			CarHandle = CurrentCar.AddComponent<CarHandler>();
		}
		
		CarHandle.SetVelocity(MaxSpeed);
		CarHandle.SetDeadlyForce(DeadlyForce);
		speed = MaxSpeed;
		
		}  else {
			Debug.Log("NO CARS");
		}
		
		yield return null;
	}
	
	public IEnumerator Sweeper(float interval) {
		
		Vector3 dir  = (Destination - Origin).normalized;

		
		
		while(Application.isPlaying) {
			

			if(CurrentCar) {
			
				RaycastHit[] hits = Physics.SphereCastAll(CurrentCar.collider.bounds.center, SphereRadius, dir, 30 , EnemyAndPlayerLayer);
					// Braking is reset on every sweep, so it lasts only while something stays in
					// the 30-unit sphere cast ahead.
					breaking = false;
					foreach(RaycastHit hit in hits) {
						if(hit.transform.root.GetComponent<EnemyScript>() || hit.transform.root.GetComponent<Player>()) {
							
							// While the player is invisible, no hit sets braking, enemy hits
							// included.
							if(!Player.Get.invisible) {
						breaking = true;
							break;
							}
						}
						
					}
				}
			

				yield return new WaitForSeconds(interval);
				
		}
		
		yield return null;
	}
	
}
