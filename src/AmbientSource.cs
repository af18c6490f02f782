/*
 * Fades the attached AudioSource in when the player enters this trigger and out when the player
 * leaves, stopping playback once silent.
 */
using UnityEngine;
using System.Collections;

public class AmbientSource : MonoBehaviour {
	private AudioSource source;
	private float volume = 1;
	
	private bool fading;
	public float FadingTime = 2;
	
	// Use this for initialization
	void Start () {
		
		source = GetComponent<AudioSource>();
		// The inspector volume becomes the fade-in target.
		volume = source.volume;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void  OnTriggerEnter (Collider other) {
		if (Player.Get && other.transform == Player.Get.transform) {
			// A running fade is stopped so two never compete; the new one starts from the current
			// volume.
			if (fading)
				StopAllCoroutines();
			StartCoroutine(Fade(true));
		}
	}
	
	void  OnTriggerExit (Collider other) {
		if (Player.Get && other.transform == Player.Get.transform) {
			if (fading)
				StopAllCoroutines();
			StartCoroutine(Fade(false));
		}
	}
	
	
	IEnumerator Fade(bool fadeIn) {
		fading = true;
		
	    if (fadeIn == false) {	    	
	    	while (source.volume > 0) {
	    		// Volume moves 1/FadingTime per second, so with FadingTime 2 a full 0-to-1 fade
	    		// takes about 2 seconds.
	    		source.volume -= Time.deltaTime / FadingTime;
	        	yield return null;
	    	}				
			source.Stop();
	    }	
		else {			
			source.Play();				
			while (source.volume < volume) {
				source.volume += Time.deltaTime / FadingTime;
	        	yield return null;
	    	}
		}			
		fading = false;
	}
	

}
