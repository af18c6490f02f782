/*
 * Holds the serializable data for missions and their map icons. MissionIconSelect looks up an enum
 * value in MainGame.Get.MissionIcons. Mission switches its map target and optional object on
 * activation and completion, and MissionComplete keeps a main and a sub mission number in a
 * two-slot array.
 */
using UnityEngine;

public enum MissionIconEnums
{
		CheckPoint, Normal, Danger, ProtectMe, KillMe, FindMe
}

[System.Serializable]
public class MissionIconSelect
{
	public MissionIconEnums	name;

	public MissionIcon GetIcon()
	{
		// Returns the first icon with the matching name, or null when MainGame is absent or
		// nothing matches.
		if(MainGame.Get)
		{
			foreach(MissionIcon item in MainGame.Get.MissionIcons)
			{
				if(item.name == name)
				{
					return item;
				}
			}
		}
		return null;
	}

}

[System.Serializable]
public class MissionIcon
{
	public MissionIconEnums	name;
	public Texture2D texture;
	public string description;
}

[System.Serializable]
public class MissionMaskAttribute : PropertyAttribute {
	public int index;			public MissionMaskAttribute () 	{ index = -1; }
}


[System.Serializable]
public class MissionComplete
{
	public MissionType type;

	private int[] completeMission = new int[2];
	public	int MainMission
	{
		get
		{
			return completeMission[0];
		}
		set
		{
			// Zero and negative values are ignored, so a number that has been set can't go back to
			// 0.
			if(value>0)
				completeMission[0] = value;
		}
	}
	public	int SubMission
	{
		get
		{
			return completeMission[1];
		}
		set
		{
			if(value>0)
				completeMission[1] = value;
		}
	}

}
[System.Serializable]
public class Mission
{
	public MissionType type;
	[HideInInspector]
	public string name = string.Empty;
	public string description = string.Empty;
	[Multiline]
	public string largeDescription = string.Empty;
	[Multiline]
	public string updDesc = string.Empty;
	public Texture2D missionImage;
	public System.Collections.Generic.List<Mission> subMissions = new System.Collections.Generic.List<Mission>();
	public System.Collections.Generic.List<MissionIconSelect> icons = new System.Collections.Generic.List<MissionIconSelect>();
	public System.Collections.Generic.List<int> neededMissions;
	[Multiline]
	public string narration = string.Empty;
	public AudioClip voiceover;
	public string Cutscene = string.Empty;
	public bool active;
	public Vector2 ScrollV = Vector2.zero;
	public Transform mapTarget;
	public GameObject target;
	[HideInInspector]
	public bool done;
	public GameObject EnableObject;

	public void Done()
	{
		Debug.Log("Mission done: " + name);
		done = true;
		if(EnableObject) this.EnableObject.SetActive(true);
		if(mapTarget!=null)
		{
			// Deactivating the marker also hides its label through MapTarget.OnDisable.
			mapTarget.gameObject.SetActive(false);
		}
		active = false;
	}
	public void Activate()
	{
		active = true;
		if(mapTarget!=null)
		{
			mapTarget.gameObject.SetActive(true);
			// mapTarget needs a MapTarget component, which creates or renames its label from this
			// mission's name.
			mapTarget.GetComponent<MapTarget>().SetUpText(this.name);
		}
	}

	public override string ToString ()
	{
		// An empty name gives "NULL".
		if (name!=string.Empty)
			return name;
		else
			return "NULL";
	}

}
