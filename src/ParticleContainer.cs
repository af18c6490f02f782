/*
 * Holds a particle system's decal material, decal object and hit sounds, and plays a throttled,
 * pitch-varied hit sound when ParticleCollisions reports a hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleContainer : MonoBehaviour
{
	public Material decalmaterial;
	public GameObject decalObject;
    public List<AudioClip> hitsounds = new List<AudioClip>();
    public AudioSource hitsource;
    float nextSound;

	void Start()
	{
		if (decalmaterial == null) 
		{
        }
        if (hitsounds.Count > 0)
        {            
            hitsource = gameObject.AddComponent<AudioSource>();
            hitsource.maxDistance = 3f;
            hitsource.volume = 0.5f;
        }
        else
        {
            // With no clips assigned, falls back to the shared default liquid hit list; either
            // branch adds an AudioSource heard within 3 units at half volume.
            if (Audio.Get)
                hitsounds = new List<AudioClip>(Audio.Get.DefaultLiquidhits);
            hitsource = gameObject.AddComponent<AudioSource>();
            hitsource.maxDistance = 3f;
            hitsource.volume = 0.5f;
        }
    }

    public void PlaySound()
    {
        if (Time.time > nextSound)
        {
            // Each call past the deadline sets a new one 0.5 to 1.5 seconds ahead, even when
            // nothing plays.
            nextSound = Time.time + Random.Range(0.5f, 1.5f);
            if (hitsource && hitsounds.Count > 0 && !hitsource.isPlaying)
            {
                if (hitsource.isPlaying)
                    return;
                hitsource.pitch = Random.Range(0.7f, 1.3f);
                hitsource.clip = hitsounds[Random.Range(0, hitsounds.Count)];
                hitsource.Play();
            }
        }
    }
}
