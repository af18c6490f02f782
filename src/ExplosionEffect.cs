/*
 * After a short delay, shakes the main camera and sends "Explode" to objects within radius 3 that
 * no WallsMask collider shields, then ramps vignetting and radial blur up and down before
 * disabling them; Start runs this sequence once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExplosionEffect : MonoBehaviour {

	public LayerMask layerMask = -1;
	public List<EnemyScript> enemylist = new List<EnemyScript>();
	// Use this for initialization
	void Start () {
		StartCoroutine(ExplosionEffectSeq());
	}
	
	IEnumerator ExplosionEffectSeq(){
		yield return new WaitForSeconds(0.33f);
		
		Camera.main.SendMessageUpwards("DoShake", SendMessageOptions.DontRequireReceiver);
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, 3, layerMask);
		enemylist.Clear();
		foreach(Collider cll in hitColliders){	
			// A wall between the blast centre and the collider's centre spares that target.
			if(!Physics.Linecast(transform.position, cll.bounds.center, MainGame.Get.WallsMask)){				
				if(cll.transform.root == Player.Get.transform.root){
					cll.transform.SendMessage("Explode", transform, SendMessageOptions.DontRequireReceiver);	
				}else if(cll.transform.root.GetComponent<EnemyScript>()){			
					if(!enemylist.Contains(cll.transform.root.GetComponent<EnemyScript>()))
					{
						enemylist.Add(cll.transform.root.GetComponent<EnemyScript>());
						cll.transform.root.SendMessage("Explode", transform, SendMessageOptions.DontRequireReceiver);
					}					
				}else{
					cll.transform.SendMessage("Explode", transform, SendMessageOptions.DontRequireReceiver);					
				}
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		float time = 1f;
		if(Camera.main.GetComponent<Vignetting>()){
			Camera.main.GetComponent<Vignetting>().enabled = true;
			Camera.main.GetComponent<Vignetting>().intensity = 3f;
			Camera.main.GetComponent<Vignetting>().chromaticAberration = 5;
		}
		
		if(Camera.main.GetComponent<RadialBlur>()){
			Camera.main.GetComponent<RadialBlur>().enabled = true;
			Camera.main.GetComponent<RadialBlur>().blurStrength = 0;
			Camera.main.GetComponent<RadialBlur>().blurWidth = 0;		
		}
		
		// Steps by four fixed timesteps per frame, not elapsed time; with a 0.02 fixed step the
		// ramp lasts 13 frames at any frame rate.
		while(time > 0){
			if(Camera.main.GetComponent<RadialBlur>()){
				Camera.main.GetComponent<RadialBlur>().blurStrength = ((1-time) * 5f);
				Camera.main.GetComponent<RadialBlur>().blurWidth = (1f-time);
			}			
			
			if(Camera.main.GetComponent<Vignetting>())
				Camera.main.GetComponent<Vignetting>().intensity = (1-time) * 3;
			
			time -= Time.fixedDeltaTime*4;
			yield return null;
		}
		
		time = 1;
		// Falls on real frame time, taking about a third of a second.
		while(time > 0){
			time -= Time.deltaTime*3;
			if(Camera.main.GetComponent<RadialBlur>()){
				Camera.main.GetComponent<RadialBlur>().blurWidth = time;		
				Camera.main.GetComponent<RadialBlur>().blurStrength = time * 5f;
			}
			
			if(Camera.main.GetComponent<Vignetting>())
				Camera.main.GetComponent<Vignetting>().intensity = time;
			
			yield return null;
		}
		
		if(Camera.main.GetComponent<Vignetting>())
			Camera.main.GetComponent<Vignetting>().enabled = false;
		
		if(Camera.main.GetComponent<RadialBlur>())
			Camera.main.GetComponent<RadialBlur>().enabled = false;		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
