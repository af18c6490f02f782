/*
 * At start, sets the global shadow distance to the profile's shadow-quality setting times
 * shadowDistance (default 15).
 */
using UnityEngine;

public class LevelGraphicalSettings : MonoBehaviour {
	
	public GameObject targetsettings;
	public float shadowDistance = 15.0f;
	
	// Use this for initialization
	void Start () {
		
		QualitySettings.shadowDistance = MainGame.Get.SelectedProfile.options.g_shadowQuality*shadowDistance;
	}
}
