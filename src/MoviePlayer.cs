/*
 * Puts movieTexture on this renderer's material and plays it, restarting it whenever it has
 * stopped while visible, and starts the attached audio source if it is idle.
 */
using UnityEngine;

public class MoviePlayer : MonoBehaviour
{	
	public MovieTexture movieTexture;
	public bool UseAudio;
	
	void Start ()
	{	

		if (movieTexture)
		{
			renderer.material.mainTexture = movieTexture;
			movieTexture.Play();
			CheckMovieAudio();
	
		}
		
	}
	
	void Update ()
	{	
		
		if (movieTexture && !movieTexture.isPlaying && renderer.isVisible)
		{
			movieTexture.Play();
			CheckMovieAudio();
		}
	}
	
	void CheckMovieAudio ()
	{	
		if (audio && !audio.isPlaying && audio.clip && audio.enabled)
		{
			audio.Play();
		}
	}
}
