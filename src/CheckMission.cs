/*
 * Activates its child objects when tracked turns true and deactivates them when it turns false,
 * acting only on a change.
 */
using UnityEngine;

public class CheckMission : MonoBehaviour {

	GameObject[] objects;

	[MissionMask]
	public int EnableWhen = -1;

	public bool tracked = false;
	public bool isEnabled = false;
	

	void Update () {
	
		foreach(Mission mis in MissionLog.Get.Missions) {
			
			// Each pass overwrites tracked, so only the last mission's bit in EnableWhen counts.
			tracked = (EnableWhen & 1 << MissionLog.Get.Missions.IndexOf(mis)) == 1 << MissionLog.Get.Missions.IndexOf(mis);
			}

		
		if(tracked  && !isEnabled) {
			isEnabled = true;
			foreach(Transform obj in transform) {
				obj.gameObject.SetActive(true);
			}
			
		} else if (!tracked && isEnabled) {
			isEnabled = false;
	
			foreach(Transform obj in transform) {
				obj.gameObject.SetActive(false);
			}
		}
		
	}
}
