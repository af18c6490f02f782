using UnityEngine;

public class CamHandheld : MonoBehaviour {

	public float pow = 0.1f;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if(camera) {
			// Small random drift each frame, scaled by pow and frame time.
			camera.transform.position += Random.insideUnitSphere * Time.deltaTime * pow;
			camera.transform.Rotate(Random.insideUnitSphere * Time.deltaTime * pow, Time.deltaTime);
		}
		
	}
}
