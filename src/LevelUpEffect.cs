using UnityEngine;

public class LevelUpEffect : MonoBehaviour {
	
	bool fadeOut = false;
	
	// Use this for initialization
	void Start () {
		
		light.intensity = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		
		// Brightens to intensity 2 in about two seconds, then dims, while drifting up 0.25 units
		// per second.
		if(fadeOut) {
			light.intensity-=Time.deltaTime;	
		}  else {
			light.intensity += Time.deltaTime;
			
			if(light.intensity>2.0f) {
				fadeOut = true;
			}
		}
		transform.position+= Vector3.up*Time.deltaTime*0.25f;
	}
}
