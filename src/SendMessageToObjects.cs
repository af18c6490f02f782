/*
 * Every timer seconds, sends a named message to each collider on the chosen layers within a sphere
 * of radius size, optionally setting an achievement or stat for each collider.
 */
using UnityEngine;

public class SendMessageToObjects : MonoBehaviour {
	public LayerMask layer;
	public string Message = "Message";
	public float timer = 1;
	public float nextMessage = 0;
	public float size = 1f;
	public string achievement = string.Empty;
	public int achtype;	// 1 - Set 2 - Set stat
	public int achindx;
	public float achvalue;
	
	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// Draws the detection sphere in the editor while the object is selected.
	/// </summary>
	void OnDrawGizmosSelected(){
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position,size);
		Gizmos.color = Color.white;
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time > nextMessage) {
			nextMessage = Time.time + timer;
			Collider[] obj = Physics.OverlapSphere(transform.position,size,layer);
			foreach(Collider go in obj) {
				go.SendMessage(Message,SendMessageOptions.DontRequireReceiver);
				// An empty achievement string skips this; achtype values other than 1 or 2 do
				// nothing.
				if(achievement.Length > 0) {
					if(achtype == 1)
						Achievements.Get.SetAchievement(achievement);
					else if(achtype == 2)
						Achievements.Get.SetStat(achievement,achvalue,go.GetHashCode());
				}
			}
		}
	}
}
