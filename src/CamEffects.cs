/*
 * Plays screen effects on the camera object it sits on, driving that object's Vignetting,
 * ColorCorrectionCurves and MotionBlur components from coroutines. Other code reaches it through
 * the static Get, which Start sets and Update restores if cleared. Shake and blur each run one
 * coroutine at a time behind the camshaking and blurRoutine flags. The lifeline, mind-control and
 * red-screen effects have no such guard and write the same Vignetting settings.
 */
using UnityEngine;
using System.Collections;

public class CamEffects : MonoBehaviour {
	
	float shakeScale = 5;
	float lifeTime = 0;
	float curLife = 0;
	float sIntensity = 0;
	bool camshaking;
	bool blurRoutine;
	float blurLength = 0;
	float blurTime = 0;
	float blurAmount = 0;
	
	private static CamEffects _instance = null;
	public static CamEffects Get {
		get {return _instance;}
	}
	
	// Camera Shake effect
	public void CamShake(float Intensity, float life = 1f, float scale = 2.5f) {

		if(!camshaking) {
			StartCoroutine(CamShakeRoutine(Intensity, life, scale));
		}


	}
	
	public void MadEffect(Transform target) {
		GetComponent<Vignetting>().enabled = true;
		Vignetting mad = GetComponent<Vignetting>();
		mad.intensity = Mathf.PingPong(Time.time * 10, 5);
		mad.blur = Mathf.PingPong(Time.time * 5, 1);
	}
	
	IEnumerator CamShakeRoutine(float Intensity, float life = 1.5f, float scale = 1f) {
		camshaking = true;
		// Only Intensity shapes the shake: an input of 26 clamps to 5 and scales to 1, giving
		// ShakeIntensity 0.05, which drops by a tenth of the first frame's deltaTime each frame,
		// about 30 frames at 60 fps.
		Intensity = Mathf.Clamp(Intensity, 0 , 5) * 0.2f;
		life = Mathf.Clamp(life, 0 , 1) * 0.2f;
		scale = Mathf.Clamp(scale, 0, 2.5f) * 0.2f;
		
		float ShakeIntensity = Intensity * 0.05f;
        float ShakeDecay = Time.deltaTime;
		
        // Shakes the main camera's parent, so the camera needs one, and puts it back at the saved
        // position afterwards.
        Vector3 OriginalPos = Camera.main.transform.parent.position;

     while (ShakeIntensity > 0)
        {
            Camera.main.transform.parent.position = OriginalPos + Random.insideUnitSphere * ShakeIntensity;
            ShakeIntensity -= ShakeDecay * 0.1f * 1;
			yield return null;
        }
			
        Camera.main.transform.parent.position = OriginalPos;
		camshaking = false;
	}
	
	public void Lifeline(float timer) {
		StartCoroutine(LifelineEffect(timer));
	}
	
	IEnumerator LifelineEffect(float timer) {
		
		Vignetting vig = GetComponent<Vignetting>();
		
		vig.enabled = true;
		vig.intensity = 6;
		vig.blur = 0.5f;
		vig.blurSpread = 0.5f;
		
		float time = 1;
		
		while(time > 0) {
			
			// time runs from 1 to 0 over timer seconds; chromatic aberration starts flickering
			// once 30% of that has passed.
			time -= Time.deltaTime / timer;
			
			vig.intensity = 6 + Mathf.PingPong(Time.time, 0.2f);
			vig.blur = 0.5f + Mathf.PingPong(Time.time, 0.2f);
			vig.blurSpread = 0.5f + Mathf.PingPong(Time.time, 0.2f);

			if(time < 0.7f) {
			vig.chromaticAberration = Random.Range(0, 80);
			}
			
			yield return null;
		}
		
		Audio.Get.HudSound(Audio.Get.HudSnd_MindcontrolEnd);

		
		vig.chromaticAberration = 50;
		
		// Intensity falls by 1 per second, so fading from about 6 takes roughly six seconds.
		while(vig.intensity > 0) {
			vig.intensity -= Time.deltaTime;
			vig.blur -= Time.deltaTime;
			vig.blurSpread -= Time.deltaTime;
			
			if(vig.chromaticAberration > 0) {
				vig.chromaticAberration = Random.Range(50, 100);
			}
			
			yield return null;
		}
		
		while(vig.chromaticAberration > 0.1f) {
		// Subtracting a share of the current value makes the aberration shrink roughly
		// exponentially toward the 0.1 cutoff.
		vig.chromaticAberration -= Time.deltaTime * vig.chromaticAberration;
		yield return null;
		}
		
		yield return new WaitForSeconds(0.25f);
		
		vig.chromaticAberration = 0;
		
	}
	
	public void Mindcontrol() {
		
		Debug.Log("Mindcontrol effect");
		StartCoroutine(MindControl());
	}
	
	IEnumerator MindControl() {
		ColorCorrectionCurves ctr = transform.gameObject.GetComponent<ColorCorrectionCurves>();

		
		ctr.enabled = true;
		
		
		Vignetting vig = GetComponent<Vignetting>();
		
		
		vig.enabled = true;
		vig.intensity = 3;
		vig.blur = 0.5f;
		vig.blurSpread = 0.5f;	
		
		// Keeps the pulsing vignette for as long as the player's MindContrlling flag stays set,
		// then fades it out over about three seconds.
		while(Player.Get.MindContrlling) {

			vig.intensity = 3 + Mathf.PingPong(Time.time, 0.2f);
			vig.blur = 0.5f + Mathf.PingPong(Time.time, 0.2f);
			vig.blurSpread = 0.5f + Mathf.PingPong(Time.time, 0.2f);
			
			yield return null;
		}
		
		
			Audio.Get.HudSound(Audio.Get.HudSnd_MindcontrolEnd);
		
		while(vig.intensity > 0) {
			ctr.enabled = false;
			vig.intensity -= Time.deltaTime;
			vig.blur -= Time.deltaTime;
			vig.blurSpread -= Time.deltaTime;
				
			
			yield return null;
		}
		
		ctr.enabled = false;
	}
	
	// Red Screen
	public void RedScreen(float time) {
		// Started by name so StopRedScreen can stop it with StopCoroutine by the same name.
		StartCoroutine("RedRum", time);
	}
	
	IEnumerator RedRum(float time) {
		
		GetComponent<Vignetting>().enabled = true;
		Vignetting vig = GetComponent<Vignetting>();

		vig.intensity = 5.0f;
		
		while(time > 0) {

			
			// The lerp fraction grows as time runs down: with 2 s left and a 0.02 s frame it is
			// 1%.
			vig.intensity = Mathf.Lerp(vig.intensity, 0, Time.deltaTime / time);
			vig.blur = Mathf.Lerp(vig.blur, 0, Time.deltaTime / time);
			
			time -= Time.deltaTime;
		
		yield return null;
		}
		
		vig.enabled = false;
		vig.intensity = 0;
	}
	
	public void StopRedScreen() {
		StopCoroutine("RedRum");
		
		
		Vignetting vig = GetComponent<Vignetting>();
		vig.enabled = false;
		vig.intensity = 0;
		
	}
	
	public void BlurFor(float time, float amount) {
		
		
		// Calling again during a blur only moves the end time and amount, since the running
		// routine reads these fields every frame.
		blurLength = time;
		
		blurTime = Time.time + time;
		blurAmount = amount;
		
		if(!blurRoutine) {
			blurRoutine = true;
		StartCoroutine(BlurRoutine());
		}
		
	}
	
	IEnumerator BlurRoutine() {
		
		if(gameObject.GetComponent<MotionBlur>()) {
			Destroy(gameObject.GetComponent<MotionBlur>());
		}
		
		MotionBlur mb;
		mb = gameObject.AddComponent<MotionBlur>();
		
		mb.enabled = true;
		mb.blurAmount = blurAmount;
		
		Debug.Log(blurTime + " " + Time.time);
		while(Time.time < blurTime) {
			
			// Blur eases down with the remaining share of blurLength: with 2 s length and 1 s left
			// it is half of blurAmount.
			mb.blurAmount = Mathf.SmoothStep(0, blurAmount, (blurTime - Time.time) / blurLength);
			yield return null;
		} 
		
		blurRoutine = false;
		Destroy(mb);
	}
	
	// Use this for initialization
	void Start () {
		_instance = this;
		GetComponent<Vignetting>().enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(_instance == null)
			_instance = this;
		
		// Zeroes the roll each frame while keeping pitch and yaw.
		transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0);
	}
	
	
	// only for testing
	void TestDebug() {
		CamShake(26, 1,2.5f);
	}
	
}
