/*
 * SongAttribute marks a string field with a song name for the inspector. MusicArea is a trigger
 * volume: while any collider stays inside, it asks MusicManager to switch to this area's song and
 * marks itself as the current trigger. It sets which missions' map markers are shown from the
 * TrackMissions bitmask and can show the area title. It only fires after the first 5 s of play and
 * then at most every 10 s.
 */
using UnityEngine;

[System.Serializable]
public class SongAttribute : PropertyAttribute
{
	public string songname;
	
	public SongAttribute (string name)
	{
		songname = name;
	}
}

public class MusicArea : MonoBehaviour
{	
	[SongAttribute ("clipname")]
	public string clipname;
	public AudioClip clip;
	public string ScreenAreaTitle = "Unnamed Area";
	public bool ScreenTitle = false;
	[MissionMask]
	public int TrackMissions = -1;
	
	void Start ()
	{
		// Loads the clip from Resources by name with any ".wav" suffix removed.
		clip = Resources.Load(clipname.Replace(".wav", string.Empty)) as AudioClip;
	}
	
	private float nextTrigger;
	
	void OnDrawGizmos ()
	{
		if (MusicManager.Get && MusicManager.Get.lastArea == this)
		{
			// The area MusicManager used last pulses red, brightness 0.5 to 1.5 times.
			Gizmos.color = Color.red * (0.5f + Mathf.PingPong(Time.time * 5.0f, 1.0f));
			Gizmos.DrawWireCube(transform.position, transform.TransformDirection(transform.localScale));
		}
	}
	
	void OnTriggerStay (Collider other)
	{
		if (Time.time > 5 && Time.time > nextTrigger)
		{
			// Fires outside cutscenes when this area is not already the current trigger and the
			// player is not busted, or whenever this clip differs from the last song.
			if (MainGame.Get && !MainGame.Get.CutsceneRunning && ((MainGame.Get.CurrentTrigger == null || MainGame.Get.CurrentTrigger != transform) && !Player.Get.Busted) || clipname != MusicManager.Get.lastSong)
			{
				
				Debug.Log ("Music Area triggered" + transform.name);
				
				MainGame.Get.CurrentTrigger = transform;
				MusicManager.Get.ChangeSong(this);
				nextTrigger = Time.time + 10;
				
				// TrackMissions 0 leaves marker tracking unchanged.
				if (MissionLog.Get && TrackMissions != 0)
				{
					MissionLog.Get.TrackedMissions = TrackMissions;
					
					// -1 shows markers of every active mission and active sub-mission.
					if (TrackMissions == -1)
					{
						MissionLog.Get.Missions.ForEach(mi => 
						{
							if (mi.active)
							{
								if (mi.mapTarget)
								{
									mi.mapTarget.gameObject.SetActive(true);
								}
								mi.subMissions.ForEach(sm => 
								{
									if (sm.active && sm.mapTarget)
									{
										sm.mapTarget.gameObject.SetActive(true);
									}
								});
							}
						});
					}
					else
					{
						for (int i = 0; i < MissionLog.Get.Missions.Count; i++)
						{
							// Bit i selects mission i: 5 shows missions 0 and 2 and hides the
							// markers of the other active missions.
							if ((TrackMissions & 1 << i) == 1 << i)
							{
								if (MissionLog.Get.Missions[i].active)
								{
									if (MissionLog.Get.Missions[i].mapTarget)
									{
										MissionLog.Get.Missions[i].mapTarget.gameObject.SetActive(true);
									}
									MissionLog.Get.Missions[i].subMissions.ForEach(sm => 
									{
										if (sm.active && sm.mapTarget)
										{
											sm.mapTarget.gameObject.SetActive(true);
										}
									});
								}
								
							}
							else
							{
								if (MissionLog.Get.Missions[i].active)
								{
									if (MissionLog.Get.Missions[i].mapTarget)
									{
										MissionLog.Get.Missions[i].mapTarget.gameObject.SetActive(false);
									}
									MissionLog.Get.Missions[i].subMissions.ForEach(sm => 
									{
										if (sm.active && sm.mapTarget)
										{
											sm.mapTarget.gameObject.SetActive(false);
										}
									});
								}
							}
						}
					}
				}
				
				// The title is shown in upper case.
				if (ScreenTitle && HUD.Get && HUD.Check())
				{
					Player.Get.SetScreenText(ScreenAreaTitle.ToUpper());
				}
			}
		}
	}
}
