/*
 * Reports one achievement or stat to the Achievements singleton in the first Update, then disables
 * itself so it is sent only once.
 */
using UnityEngine;

public class AchievementEnable : MonoBehaviour {

	public enum AchType
	{
		Stat,
		Achievement,
	}
	
	public float achvalue;
	public string achname = string.Empty;
	public AchType type = AchType.Achievement;
	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
		if (type == AchType.Achievement)
		{			
			Achievements.Get.SetAchievement(achname);
			enabled = false;
		}
		
		if (type == AchType.Stat)
		{
			// The transform's hash lets SetStat count each object once per stat.
			Achievements.Get.SetStat(achname, achvalue, transform.GetHashCode());
			enabled = false;
		}
	}
}
