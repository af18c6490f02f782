/*
 * Drives a weather effect from a globally reachable instance, set in Awake. Start forces a storm
 * and, when a player exists, adds a SmoothFollow that keeps the effect 8 units above the player.
 * SetWeather rebuilds the effect objects as children. Update animates only the storm: lightning
 * flashes with thunder at random intervals.
 */
using UnityEngine;

public class Weather : MonoBehaviour {
	public enum WeatherType{RAIN, SUNNY, SNOW, STORM}
	public WeatherType weathertype = WeatherType.SUNNY;
	public Cubemap stormtexture;
	public Transform o_rain;
	public Transform o_lightning;
	public AudioClip[] Sound_Thunder;
	
	[HideInInspector]
	public Transform rain;
	[HideInInspector]
	public Transform lightning;	
	public float nextThunder = 0.0f;
	private static Weather _instance = null;
	public static Weather Get{
		get{ return _instance; }
	}
	void Awake(){
		_instance = this;
	}
	
	void Start () {
		SetWeather(WeatherType.STORM);
		if(Player.Get){
			SmoothFollow s = gameObject.AddComponent<SmoothFollow>();
			s.target = Player.Get.transform;
			s.camerafollow = false;
			s.height = 8.0f;
		}
	}	
	public void SetWeather(WeatherType type){
		weathertype = type;
		//make sure we delete things that already exist
		Transform[] children = GetComponentsInChildren<Transform>();
		// GetComponentsInChildren includes this object's own transform, so that one is skipped.
		// Only RAIN and STORM spawn anything.
		foreach(Transform child in children){
			if(child != transform)
				Destroy(child.gameObject);
		}
		switch(type){
		case WeatherType.RAIN:
			if(o_rain){
				rain = Instantiate(o_rain) as Transform;
				rain.parent = transform;
				rain.localPosition = Vector3.zero;
			}
			break;
		case WeatherType.STORM:
			if(o_rain){
				rain = Instantiate(o_rain) as Transform;
				rain.parent = transform;
				rain.localPosition = Vector3.zero;
			}
			lightning = Instantiate(o_lightning) as Transform;
			lightning.parent = transform;
			lightning.localPosition = Vector3.zero;
			break;
		}
	}
	void Update(){
		switch(weathertype){
		case WeatherType.STORM:
			Storm();
			break;
		}
	}
	void Storm(){
		if(Time.time > nextThunder){
			// The integer overload of Random.Range gives whole seconds from 1 to 19. Each flash
			// starts at intensity 1 and fades at 5 per second, so it lasts about 0.2 seconds.
			nextThunder = Time.time + Random.Range(1, 20);
			lightning.light.intensity = 1.0f;
			if(Audio.Get)
				Audio.Get.HudSound(Sound_Thunder[Random.Range(0, Sound_Thunder.Length)], 0.2f);
		}
		if(lightning.light.intensity > 0.0f)
			lightning.light.intensity -= Time.deltaTime*5.0f;
	}
}






/// <summary>
/// Returns a drifting value of about -1 to 1. The Perlin sample point starts at random and moves
/// diagonally by speed per second.
/// </summary>
class Noise 
{
	Vector2 seed;
	float speed;
	
	public Noise(float speed) {
		seed = new Vector2(Random.value, Random.value);
		this.speed = speed;
	}

	public float Update() 
	{
		seed += Vector2.one * speed * Time.deltaTime;
		return Mathf.PerlinNoise (seed.x, seed.y) * 2.0f - 1.0f; 
	}
}
