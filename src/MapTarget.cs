/*
 * Shows a mission marker with a floating text label and a dot taken from the label's first child.
 * SetUpText creates the label from MainGame.Get.MissionText once, and after that it only replaces
 * the upper-cased text. The enable, disable and load methods keep the label's active state in step
 * with the marker. With the map open, the marker sits at the spot recorded in Start with a green
 * dot. Otherwise MissionLog's selected mission decides visibility: it hides markers that match
 * none of its submissions, or, when it has no submissions, markers that aren't its own target.
 */
using UnityEngine;

public class MapTarget : MonoBehaviour {

	private Vector3 StartingPos;
	private Vector3 StartingScale;

	public TextMesh MapText;
	public Transform Dot;
	
	void Start ()
	{
		StartingPos = transform.position;

		StartingScale = transform.localScale;

	}

	public void SetUpText(string str)
	{
		if(MapText == null)
		{
			GameObject go = Instantiate(MainGame.Get.MissionText, transform.position, Quaternion.identity) as GameObject;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.Euler(90, 0, 0);
			MapText = go.GetComponent<TextMesh>();
			MapText.text = str.ToUpper();

			Dot = MapText.transform.GetChild(0);

			// Matches the label to the marker's current state, since OnEnable and OnDisable only
			// mirror later changes.
			MapText.gameObject.SetActive(this.gameObject.activeSelf);
		}
		else
		{
			Debug.Log("Map text was found");
			MapText.text = str.ToUpper();
		}
	}

	public void LoadDisable()
	{
		if(MapText) MapText.gameObject.SetActive(false);
		this.gameObject.SetActive(false);
	}

	public void LoadEnable()
	{
		if(MapText) MapText.gameObject.SetActive(true);
		this.gameObject.SetActive(true);
	}

	void OnDisable()
	{
		if(MapText) MapText.gameObject.SetActive(false);
	}

	void OnEnable()
	{
		if(MapText) MapText.gameObject.SetActive(true);
	}


	void Update ()
	{
		if(!Player.Get || !MainGame.Get)
             return;
             
		float distance = 30;

		if(MainGame.Get.MapOpen)		//Map Icon
		{
			transform.position = StartingPos;
			if(MapText)
			{
				renderer.material.color = Color.white;
				MapText.transform.position = transform.position + Vector3.up * 2;
				MapText.transform.rotation = Quaternion.Euler(90, 0, 0);
			}

			if(Dot)
				Dot.renderer.material.color = Color.green;

		}
		else
		{
			//////////////// Mission logic
			if(MissionLog.Get && MissionLog.Get.selectedMission != null && MissionLog.Get.selectedMission.subMissions.Count > 0)
			{
				// Get the selected submission that matches this one
				Mission subMission = 
					MissionLog.Get.selectedMission.subMissions.Find( o => o.mapTarget == transform);

				// If no submission match then hide
				if(MissionLog.Get && MissionLog.Get.selectedMission != null && subMission == null)
				{
					renderer.enabled = false;
					if(Dot)
						Dot.renderer.enabled = false;
					if(MapText)
						MapText.renderer.enabled = false;
					
					// Hidden markers return before the scale and facing updates.
					return;
				}
				else
				{
					renderer.enabled = true;
					if(Dot)
						Dot.renderer.enabled = true;
					if(MapText)
						MapText.renderer.enabled = true;
						
				}
			}
			//Looking at an mission marker that is NOT active 
			else if(MissionLog.Get && MissionLog.Get.selectedMission != null && MissionLog.Get.selectedMission.mapTarget != transform)
			{
				renderer.enabled = false;
				if(Dot)
					Dot.renderer.enabled = false;
				if(MapText)
					MapText.renderer.enabled = false;
				
				return;
			}
			else
			{
				renderer.enabled = true;
				if(Dot)
					Dot.renderer.enabled = true;
				if(MapText)
					MapText.renderer.enabled = true;
			}

			
			//Mission Icon
			distance = Vector3.Distance(StartingPos,Player.Get.transform.position);
			// Beyond 5 units the marker is pulled to 4 units from the player along the direction
			// to its real spot, so it acts as a pointer. Within 5 units it sits at its spot, its
			// own material goes transparent and the green dot marks it.
			if(distance > 5f)
			{
				Vector3 dir = (StartingPos - Player.Get.transform.position).normalized;
				transform.position = Player.Get.transform.position + dir*4;
				renderer.material.color = Color.white;

				if(Dot)
					Dot.renderer.material.color = Color.clear;

				if(MapText)
				{	
					MapText.transform.position = transform.position + Vector3.up * 2 + Vector3.back;
					Vector3 ppos = Player.Get.transform.rotation.eulerAngles;
					MapText.transform.rotation = Quaternion.Euler(ppos.x+90, ppos.y, ppos.z);
				}
			}
			else
			{
				if(Dot)
					Dot.renderer.material.color = Color.green;

				renderer.material.color = new Color(0,0,0,0);
				transform.position = StartingPos;
				if(MapText)
				{
					MapText.transform.position = transform.position + Vector3.up * 2;
					Vector3 ppos = Player.Get.transform.rotation.eulerAngles;
					MapText.transform.rotation = Quaternion.Euler(ppos.x+90, ppos.y, ppos.z);
				}
			}
		} 
		// At 15 units the factor is 0.5 + 0.9 plus a 0 to 0.1 pulse, so 1.4 to 1.5. At 30 units or
		// more, and always while the map is open, the factor is 0.9 to 1.0.
		transform.localScale = StartingScale * (Mathf.Clamp01((30-distance)/30) + 0.9f + Mathf.PingPong(Time.time,0.1f));

		transform.LookAt(StartingPos);
	}
}
