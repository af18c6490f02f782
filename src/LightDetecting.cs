/*
 * Every quarter second after the first two seconds, renders this object's camera into a 6×6
 * texture, takes the brightest pixel's grayscale value and sets the Player's SeeLevel to that
 * value times ten, truncated.
 */
using UnityEngine;

public class LightDetecting : MonoBehaviour {
	
	int width = 6;
	int height = 6;
	
	
	public float gamma = 0.0f;
	public float lastGamma = 0.0f;
	
	float timer =2.0f;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void LateUpdate () {
		
		if(Time.time>timer) {
			timer = Time.time + 0.25f;
			CheckPixel();
			
		}
	}
	
	void CheckPixel() {
		// A new render texture and a new texture are created on every check and destroyed at its
		// end.
		Texture2D snapshot = new Texture2D(width,height, TextureFormat.RGB24, false);
		Camera cam = ((Camera)transform.GetComponent(typeof(Camera)));
		
		RenderTexture renderTexture = new RenderTexture(width,height,24);
		
		cam.targetTexture = renderTexture;		
		cam.Render();
		
		RenderTexture.active = renderTexture;
		
		snapshot.ReadPixels(new Rect(0,0,width, height),0,0);
		
		Color[] col = snapshot.GetPixels();
		
		float color = 0.0f;
		gamma = 0.0f;
		
		foreach(Color c in col) {
			
			color = c.grayscale;
			if(gamma<color) {
				gamma = color;
			}
		}
		
		
		// Resetting the camera target and the active render texture lets the camera draw normally
		// again.
		cam.targetTexture = null;
		RenderTexture.active = null; 
		DestroyImmediate( renderTexture );
		DestroyImmediate( snapshot );
		
		// For example, a brightest grayscale of 0.47 gives 4.7, so SeeLevel becomes 4.
		color = gamma*10; // light level is brightness times 10
		
		Player.Get.SeeLevel = (int)color;
	}
}
