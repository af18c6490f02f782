/*
 * Placed on one body part of an enemy, it reacts to collisions only while that enemy is ragdolled.
 * A hard head impact slices the jaw and zooms the camera onto the head. A hip impact either spawns
 * a wall hit or plays a random body-hit clip with dust.
 */
using UnityEngine;

public class BodyCollision : MonoBehaviour {
	
	EnemyScript enem;
	public HumanBodyBones type;
	
	
	
	public AudioSource source;
	private float nexthit = 0;

	// Use this for initialization
	void Start () {
		
		enem = transform.root.GetComponent<EnemyScript>();
		
		source = gameObject.AddComponent<AudioSource>();
		source.volume = 0.5f;
		source.Stop();
		
		
		
	}
	
	
	
	void OnCollisionEnter(Collision col)
	{
		// Ignores collisions between parts of the same hierarchy, such as limb against limb.
		if (col.transform.root == transform.root) return;
		
		if (enem && enem.ragdoll) {
			if (enem.ragdoll.ragdolled) {
				
				// Allows at most one reaction every 0.25 seconds per body part, so a ragdoll
				// settling on the ground doesn't flood sounds and effects.
				if (nexthit > Time.time) return;
				
				nexthit = Time.time + 0.25f;
	
				
				
			
				if (type == HumanBodyBones.Head) {
					
					
					if (col.relativeVelocity.magnitude > 10f) {
						
						
						Debug.Log(col.relativeVelocity.magnitude+" vel HEAD TRAUMA!");
						enem.Slice(HumanBodyBones.Jaw);
						
						
						Camera.main.transform.parent.GetComponent<MouseLook>().Zoom(enem.head, 5f);
						MainGame.Get.WorldText("HEADSHOT!",enem.head.position, 5f, 4f, Color.green, 1f);
						
					}
					
					
				} else if (type == HumanBodyBones.Hips) {
					
					
					// Above 5 units per second of relative speed the hit spawns a wall-hit effect;
					// slower contacts play a body-hit clip and dust instead.
					if (col.relativeVelocity.magnitude > 5) {
						MainGame.Get.WallHit(col.contacts[0].point, col.contacts[0].normal);
					
					} else {
						source.clip = Audio.Get.DefaultBodyhits[Random.Range(0, Audio.Get.DefaultBodyhits.Count)];
						source.Play();
						Instantiate(MainGame.Get.ExplosionDust, transform.position, Quaternion.identity);
						
					}
					
				}
			}
		}
	}
}
