/*
 * Keeps a level's ordered list of missions and draws the immediate-mode GUI around them: a corner
 * list of active objectives, a pop-up mission log, a chapter-complete screen, a black fade-in and
 * a white bonus flash. Mission completion enters through MissionDone or the delayed DMissionDone.
 * It marks sub-missions and missions done, activates missions whose prerequisites are now cleared,
 * queues voiceovers and cutscenes, and ends in CheckChapter. When every mission is done,
 * CheckChapter opens the end screen. Each open screen pushes this component onto MainGame's menu
 * stack, and Update and LateUpdate poll input and retry deferred state changes each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionLog : MonoBehaviour
{
	/// <summary>
	/// Public methods MissionDone and MissionActive take 1-based mission numbers into this list,
	/// while UpdateDesc takes a 0-based index.
	/// </summary>
	public List<Mission> Missions = new List<Mission>();
	public bool chapterComplete = false;
	public bool missionLogEnabled = false;
	float windowAlpha = 0;
	public MissionData data;
	/// <summary>
	/// Seconds since the log was last toggled or a mission was completed; past 240 it makes OnGUI
	/// show the blinking open-log hint.
	/// </summary>
	public float missionHelperTimer = 0;
	public string NextLevel = string.Empty;
	/// <summary>
	/// Bitmask of tracked missions, where bit i marks Missions[i]; -1 has every bit set, so by
	/// default all missions are drawn in the brighter tracked tint.
	/// </summary>
	public int TrackedMissions = -1;
	/// <summary>
	/// Set when the end screen was requested while another menu was open; Update then calls
	/// ToggleEndScreen each frame until it can open.
	/// </summary>
	bool triggered = false;
	/// <summary>
	/// Opacity driver for the full-screen black overlay, counted down by game time in Update; OnGUI
	/// draws the overlay only while it is above zero.
	/// </summary>
	public float blackalpha = 2.5f;
	
	bool showNarrations = false;
	public bool narrationRunning = false;
	/// <summary>
	/// Decided only during the Layout event so that the Layout and Repaint passes of one frame draw
	/// the same corner controls, as immediate-mode GUI layout requires.
	/// </summary>
	bool donotdraw = false;
	void Start()
	{
		// Flags a cutscene as running until CheckChapterSeq finds the level's "Start" cutscene
		// already recorded in the saves.
		MainGame.Get.CutsceneRunning = true;
		// The "Start" cutscene is keyed in the saves as level name plus "_Start", so it plays once
		// per save.
		StartCoroutine(CheckChapterSeq("Start"));
		selectedMission = null;
		if (!this.data)
		{
			this.data = base.gameObject.AddComponent<MissionData>();
		}
	}

	bool flashScreen = false;
	public float whiteAlpha = 0;

	Texture2D flash;
	Texture2D flashbg;
	float zoom = 0;
	public Mission selectedMission;
	/// <summary>
	/// Retries a deferred end screen, counts the black fade down and advances the hint timer, all
	/// in scaled game time.
	/// </summary>
	void Update()
	{
		if (this.triggered)
		{
			ToggleEndScreen();
		}
		if (this.blackalpha > 0f)
		{
			this.blackalpha -= Time.deltaTime;
		}
		this.missionHelperTimer += Time.deltaTime;
	}
	/// <summary>
	/// Opens the log only in the GAME state and only when no other menu is on the stack, and closes
	/// it only if it is open. Cursor, mouse look, blur and HUD are all flipped to match the new
	/// state, and windowAlpha restarts at 0 so the backdrop fades in again. The hint timer resets
	/// on every call, even when the state check returns early.
	/// </summary>
	void Toggle()
	{
		this.missionHelperTimer = 0f;

		if (MainMenu.Get.state != MainMenu.State.GAME)
		{
			return;
		}

		if (!missionLogEnabled && MainGame.Get.MenuStack.Count == 0)
		{
			this.missionLogEnabled = !this.missionLogEnabled;
			MainGame.Get.AddMenu(this);
			Cursor.Get.Toggle(this.missionLogEnabled);
			Player.Get.mLook = !this.missionLogEnabled;
			if (Camera.main.GetComponent<BlurEffect>())
			{
				Camera.main.GetComponent<BlurEffect>().enabled = this.missionLogEnabled;
				Camera.main.GetComponent<BlurEffect>().blurSpread = 0;
			}
			HUD.Get.HudEnabled = !this.missionLogEnabled;
			this.windowAlpha = 0;
		}

		else if (this.missionLogEnabled)
		{
			this.missionLogEnabled = !this.missionLogEnabled;
			MainGame.Get.RemoveMenu(this);
			Cursor.Get.Toggle(this.missionLogEnabled);
			Player.Get.mLook = !this.missionLogEnabled;
			if (Camera.main.GetComponent<BlurEffect>())
			{
				Camera.main.GetComponent<BlurEffect>().enabled = this.missionLogEnabled;
				Camera.main.GetComponent<BlurEffect>().blurSpread = 0;
			}
			HUD.Get.HudEnabled = !this.missionLogEnabled;
			this.windowAlpha = 0;
		}
	}

	public bool MissionActive(int mission)
	{
		// Converts the 1-based mission number to an index; 0 or anything past the list count
		// returns false.
		mission--;
		if (mission >= 0 && mission < this.Missions.Count && this.Missions[mission].active)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Completion is delayed by a coroutine and never silent, so its sounds, cutscene and voiceover
	/// always run.
	/// </summary>
	public void DMissionDone(float delay, int mission, int subMission = -1)
	{
		StartCoroutine(DelayedMission(delay, mission, subMission));
	}

	IEnumerator DelayedMission(float delay, int mission, int subMission)
	{
		yield return new WaitForSeconds(delay);
		MissionDone(mission, subMission, false);
	}

	/// <summary>
	/// Returns true whenever the mission exists, is active and is not yet done, even if only a
	/// sub-mission was completed. Example: with subMission 2 on a mission with three sub-missions,
	/// only the second is marked done and checkSubmissions then fails, so the mission stays open. A
	/// mission with no sub-missions finishes on any call, and a mission whose sub-missions are not
	/// all done is left unchanged when subMission is 0 or less. Silent calls skip sounds,
	/// cutscenes, saves and voiceovers but still finish missions and activate those that follow.
	/// </summary>
	public bool MissionDone(int mission, int subMission = -1, bool silent = false)
	{
		if (this.Missions.Count >= mission && mission > 0 && this.Missions[mission - 1].active && !this.Missions[mission - 1].done)
		{
			this.missionHelperTimer = 0f;
			// A positive subMission is ignored for missions without sub-missions, which then fall
			// through and complete outright.
			if (subMission > 0 && this.Missions[mission - 1].subMissions.Count > 0)
			{
				CompleteSubMission(mission, subMission);
				MainGame.Get.UpdateObjective(this.Missions[mission - 1].name.ToUpper(), "[COMPLETE] " + this.Missions[mission - 1].subMissions[subMission - 1].name.ToUpper());
				if (!silent)
				{
					Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
				}
			}
			if (checkSubmissions(this.Missions[mission - 1]))
			{
				this.Missions[mission - 1].Done();
				if (!silent)
				{
					MainGame.Get.UpdateObjective(this.Missions[mission - 1].name.ToUpper(), "[COMPLETE] " + this.Missions[mission - 1].description.ToUpper());
				}
				// Runs before a new selection is chosen, so missions unlocked by this completion
				// can already become the selected one.
				CheckInactiveMissions();
				if (!silent)
				{
					StartCoroutine(CheckChapterSeq(Missions[mission - 1].Cutscene));
				}
				// Every mission but the last in the list autosaves and plays its voiceover; the
				// last plays the mission-complete sound and narration music instead.
				if (mission < this.Missions.Count && !silent)
				{
					MainGame.Get.saves.DelayedSave(SaveManager.SaveType.SAVE, "autosave", 1);
					Debug.Log("VOICE OVER: " + mission + " - " + Missions.Count);
					// Started by name so that StopNarration can cancel it with
					// StopCoroutine("PlayVoiceover").
					StartCoroutine("PlayVoiceover", this.Missions[mission - 1]);
				}
				else if (!silent)
				{
					Audio.Get.HudSound(Audio.Get.HudSnd_MissionComplete);
					MusicManager.Get.ChangeSong(Audio.Get.Music_narration);
				}
				// Moves the selection to the first active, unfinished mission in list order; if
				// none is left, the old selection stays.
				foreach (Mission a in Missions)
				{
					if (a.active && !a.done)
					{
						this.selectedMission = a;
						break;
					}
				}
			}
			return true;
		}
		return false;
	}

	public void UpdateDesc(int idx, string dsc)
	{
		if (0 <= idx && idx < this.Missions.Count)
		{
			Mission m = this.Missions[idx];
			// Appends with a blank line, so repeated calls stack paragraphs under the existing
			// text.
			m.largeDescription = m.largeDescription + "\n\n" + dsc;
			Debug.Log(m.name + ": " + m.largeDescription);
		}
		else {
			Debug.LogError("Mission Index out of range!");
		}
	}

	/// <summary>
	/// A mission with no sub-missions counts as finished; otherwise every sub-mission must be done.
	/// </summary>
	bool checkSubmissions(Mission mission)
	{
		if (mission.subMissions.Count == 0)
		{
			return true;
		}
		foreach (Mission a in mission.subMissions)
		{
			if (!a.done)
			{
				return false;
			}
		}
		return true;
	}

	private IEnumerator PlayVoiceover(Mission mission)
	{
		// Waits for any narration already playing, so voiceovers queued by successive completions
		// play one after another.
		while (narrationRunning)
		{
			yield return null;
		}
		if (!mission.voiceover)
		{
			mission.voiceover = Audio.Get.Placeholder_Narration;
		}
		if (mission.voiceover)
		{
			narrationRunning = true;

			Audio.Get.HudMusic(Audio.Get.HudSnd_MissionComplete);
			MusicManager.Get.StopAll();
			// Four seconds pass between the completion sting and the narration track starting.
			yield return new WaitForSeconds(4);
			MusicManager.Get.ChangeSong(Audio.Get.Music_narration);
			if (mission.voiceover)
			{
				Audio.Get.HudVoice(mission.voiceover);
			}
			float playTimer = 0;
			MainGame.Get.Subtitles(mission.narration, 185, true);
			// Recorded here so the log's Narrations page lists only narrations that have actually
			// begun.
			narrations.Add(mission.narration);
			// Ends early if StopNarration clears narrationRunning or a level load begins, then
			// clears the subtitle after a 1 s pause and waits 3 s more.
			while (playTimer < mission.voiceover.length && narrationRunning && MainMenu.Get.state != MainMenu.State.LOADING)
			{
				playTimer += Time.deltaTime;
				yield return null;
			}
			yield return new WaitForSeconds(1.0f);
			MainGame.Get.Subtitles(string.Empty, 185, true);
			yield return new WaitForSeconds(3);
			// Music is stopped only while the narration track is still playing and changes are
			// allowed, so a song changed in the meantime is left playing.
			if (!MusicManager.Get.DisableChanging && MusicManager.Get.lastSong == Audio.Get.Music_narration)
			{
				MusicManager.Get.StopAll();
			}
			narrationRunning = false;
		}
	}

	/// <summary>
	/// Cancels the voiceover coroutine and clears subtitles, music, sound and the red-screen
	/// effect, then re-enables the HUD.
	/// </summary>
	void StopNarration()
	{
		MainGame.Get.RemoveMenu(this);
		Debug.Log("Stopping narration.");
		StopCoroutine("PlayVoiceover");
		MainGame.Get.Subtitles(string.Empty, 185, true);
		MusicManager.Get.StopAll();
		Audio.Get.StopSound();
		CamEffects.Get.StopRedScreen();
		HUD.Get.HudEnabled = true;
		narrationRunning = false;
	}
	void LateUpdate()
	{
		// Re-registers as the singleton if the reference was cleared, for example after a scene
		// change.
		if (_instance == null)
		{
			_instance = this;
		}
		if (narrationRunning)
		{
			if (MainGame.Get.CheckEscape(this, false))
			{
				StopNarration();
			}
		}
		// The log key takes priority; otherwise Escape first dismisses a running flash, and only
		// closes the log when no flash is showing.
		if (MainGame.Get.input.GetButtonDown("Log"))
		{
			Toggle();
		}
		else if (this.missionLogEnabled || flashScreen)
		{
			if (MainGame.Get.CheckEscape(this, false))
			{
				if (flashScreen)
				{
					flashScreen = false;
				} else
				{
					Toggle();
				}
			}
		}
	}

	/// <summary>
	/// An empty cutscene name skips the initial pause and plays nothing, but still ends in
	/// CheckChapter.
	/// </summary>
	IEnumerator CheckChapterSeq(string cutscene = "")
	{
		float timer = 0.1f;
		if (cutscene != string.Empty)
		{
			// Resets the black overlay and waits 0.1 s of unscaled time, so the pause still ends
			// while the time scale is near zero.
			blackalpha = 2.5f;
			while (timer >= 0)
			{
				timer -= Time.unscaledDeltaTime;
				yield return null;
			}
		}
		while (MainMenu.Get.state == MainMenu.State.LOADING)
		{
			yield return null;
		}
		// Cutscenes already recorded in the saves for this level are skipped. The key is added
		// before playback, so a cutscene that is interrupted is not shown again.
		if (MainGame.Get.saves.Cutscenes.Contains(Application.loadedLevelName + "_" + cutscene))
		{
			cutscene = string.Empty;
			MainGame.Get.CutsceneRunning = false;
		}
		CutsceneHandler handler = this.GetComponent<CutsceneHandler>();
		if (handler && cutscene != string.Empty)
		{
			Debug.Log("Starting to load cutscene");
			if (handler.LoadCutscene(cutscene))
			{
				Debug.Log("Handler adding cutscene to saves");
				MainGame.Get.saves.Cutscenes.Add(Application.loadedLevelName + "_" + cutscene);
				handler.PlayCutscene();
				// Holds CheckChapter back until playback ends, so the end screen never opens over
				// a cutscene.
				while (handler.cutsceneIsPlaying)
				{
					yield return null;
				}
			}
			else 
			{
				Debug.Log("Movie failed to load" + cutscene);
			}
		}
		Debug.Log("Check Chapter");
		CheckChapter();
	}

	/// <summary>
	/// Labels every map target with its mission name and hides the targets of missions that are
	/// neither done nor active. The end screen opens only when the list is non-empty and every
	/// mission is done; an empty list never completes.
	/// </summary>
	void CheckChapter()
	{
		bool completed = true;

		foreach (Mission mission in Missions)
		{
			if(mission.mapTarget != null)
			{
				mission.mapTarget.GetComponent<MapTarget>().SetUpText(mission.name);
			} else {
				Debug.Log("Mission was missing a map target");
			}

			if (mission.subMissions.Count > 0)
			{
				foreach (Mission sub in mission.subMissions)
				{
					if (sub.mapTarget)
					{
						sub.mapTarget.GetComponent<MapTarget>().SetUpText(sub.name);
					}
				}
			}

			if (!mission.done)
			{
				if (mission.mapTarget != null && !mission.active)
				{
					mission.mapTarget.gameObject.SetActive(false);
				}
				completed = false;
			}
		}

		if (completed && Missions.Count > 0)
		{
			ToggleEndScreen();
		}
	}

	/// <summary>
	/// Opening is refused while the main menu is shown or any menu is on the stack, and the request
	/// is then retried from Update. Closing is always allowed. Each call flips chapterComplete, so
	/// a single call both opens and closes the screen.
	/// </summary>
	public void ToggleEndScreen()
	{
		if (!chapterComplete)
		{
			if (MainMenu.Get.state == MainMenu.State.MENU || MainGame.Get.MenuStack.Count > 0)
			{
				triggered = true;
				return;
			}
		}
		triggered = false;
		chapterComplete = !chapterComplete;
		if (chapterComplete)
		{
			Debug.Log("Chapter complete achievements");
			if (Application.loadedLevel > 1)
			{
				Debug.Log("Good Level");
				// The build index minus one gives the achievement number, zero-padded below 10.
				// Example: build index 3 gives "ACH_LEVEL02" and index 12 gives "ACH_LEVEL11";
				// indices 0 and 1 award nothing.
				if (Application.loadedLevel-1 < 10)
				{
					Achievements.Get.SetAchievement("ACH_LEVEL0"+(Application.loadedLevel-1));
					Debug.Log("Achievemetn doneACH_LEVEL0"+(Application.loadedLevel-1));
				} else {
					Achievements.Get.SetAchievement("ACH_LEVEL"+(Application.loadedLevel-1));
					Debug.Log("Achievemetn doneACH_LEVEL"+(Application.loadedLevel-1));
				}
			}
		}
		// Movement is stopped and mouse look turned off on both open and close; the HUD is also
		// left off on close.
		Player.Get.gameObject.GetComponent<PlayerMovement>().StopMovement(true);
		Player.Get.mLook = false;
		if (chapterComplete)
		{
			MainGame.Get.AddMenu(this);
		}
		else
		{
			MainGame.Get.RemoveMenu(this);
		}
		Cursor.Get.Toggle(chapterComplete);
		this.windowAlpha = 0;
		if (Camera.main.GetComponent<BlurEffect>())
		{
			Camera.main.GetComponent<BlurEffect>().enabled = chapterComplete;
			Camera.main.GetComponent<BlurEffect>().blurSpread = 0;
		}
		HUD.Get.HudEnabled = false;
	}

	public void ChapterComplete()
	{
		Debug.Log("Chaptery complety : " + NextLevel);
		MainMenu.Get.LoadLevel(this.NextLevel);
	}

	void OnLevelWasLoaded(int level)
	{
		this.blackalpha = 2.5f;
	}

	/// <summary>
	/// Filled in by Awake, by LateUpdate when cleared, or by the scene search in Get.
	/// </summary>
	private static MissionLog _instance = null;

	public static MissionLog Get
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof (MissionLog)) as MissionLog;
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	bool showManual = false;
	public List<string> narrations = new List<string>();
	public List<string> manual = new List<string>();
	Vector2 NarScrollV = Vector2.zero;
	/// <summary>
	/// Draws in back-to-front order: corner list, open-log hint, end screen, mission log, black
	/// overlay, then the white flash. Nothing is drawn unless both MainGame and HUD exist.
	/// </summary>
	void OnGUI()
	{
		if (!MainGame.Get || !HUD.Get)
		{
			return;
		}
		if (MainGame.Get)
		{
			GUI.skin = MainGame.Get.MenuSkin;
		}
		if (HUD.Get)
		{
			if (Event.current.type == EventType.Layout)
			{
				if (!HUD.Check())
				{
					this.donotdraw = true;
				}
				else if (this.donotdraw)
				{
					this.donotdraw = false;
				}
			}
			if (!this.donotdraw)
			{
				LeftCorner();
			}
		}

		if (this.missionHelperTimer > 240f)
		{
			GUIStyle style = new GUIStyle();
			style.fontSize = 12;
			// PingPong over Time.time makes the hint's brightness rise from 0 to 1 and back every
			// two seconds.
			GUI.color = Color.white * Mathf.PingPong(Time.time, 1);
			style.normal.textColor = Color.white;
			GUIH.LabelShd(new Rect(15f, 70f, 200f, 25f), "PRESS [Q] TO OPEN \nMISSION LOG", style);
			GUI.color = Color.white;
		}

		if (chapterComplete)
		{
			// windowAlpha climbs by frame time, so the 75% black backdrop reaches full strength
			// after about one second; the blur spreads over the same time.
			if (this.windowAlpha < 1f)
			{
				this.windowAlpha += Time.deltaTime;
			}
			if (Camera.main.GetComponent<BlurEffect>() && Camera.main.GetComponent<BlurEffect>().blurSpread < 1)
			{
				Camera.main.GetComponent<BlurEffect>().blurSpread += Time.deltaTime;
			}
			GUI.color = new Color(1, 1, 1, this.windowAlpha * 0.75f);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
			GUI.color = new Color(1, 1, 1, 1);
			// The end-screen window waits until any narration has finished.
			if (!narrationRunning)
			{
				GUI.Window(10, new Rect((Screen.width / 2) - 400, (Screen.height / 2) - 200, 700f, 400f),
				new GUI.WindowFunction(ChapterCompleteWindow),
				string.Empty);
				GUI.BringWindowToFront(10);
			}
		}
		if (missionLogEnabled)
		{
			GUI.skin = MainGame.Get.MenuSkin;
			if (this.windowAlpha < 1f)
			{
				this.windowAlpha += Time.deltaTime;
			}
			if (Camera.main.GetComponent<BlurEffect>() && Camera.main.GetComponent<BlurEffect>().blurSpread < 1)
			{
				Camera.main.GetComponent<BlurEffect>().blurSpread += Time.deltaTime;
			}
			GUI.color = new Color(1, 1, 1, this.windowAlpha * 0.75f);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
			GUI.color = new Color(1, 1, 1, 1);
			
			GUI.Window(11, new Rect((Screen.width / 2) - 400, (Screen.height / 2) - 200, 700f, 400f),
			new GUI.WindowFunction(ChapterLogWindow),
			string.Empty);
			GUI.BringWindowToFront(11);
		}

		if (this.blackalpha > 0)
		{
			GUI.Window(11, new Rect(0f, 0f, Screen.width, Screen.height), new GUI.WindowFunction(BlackWindow), string.Empty);
		}

		if (flashScreen)
		{
			GUI.Window(12,
				new Rect(0f, 0f,
				Screen.width, Screen.height),
				new GUI.WindowFunction(WhiteWindow),
				string.Empty);
			GUI.BringWindowToFront(12);
		}
	}

	/// <summary>
	/// Paints the black texture at blackalpha opacity over the whole screen.
	/// </summary>
	void BlackWindow(int WindowID)
	{
		GUI.color = new Color(1, 1, 1, this.blackalpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
		GUI.color = new Color(1, 1, 1, 1);
	}

	/// <summary>
	/// A flash request is ignored while another flash is still showing.
	/// </summary>
	public void FlashScreen(Texture2D splashIcon, Texture2D splashBg, float time, int xp, AudioClip clip, string bonusName)
	{
		if (!flashScreen)
		{
			flashScreen = true;
			StartCoroutine(WhiteFlash(splashIcon, splashBg, time, xp, clip, bonusName));
		}
	}

	/// <summary>
	/// After a 2 s unscaled delay it pushes this menu and drops the time scale to 0.00001, which is
	/// why every loop below counts unscaled time. White fades in over 0.2 s (whiteAlpha = fade /
	/// 0.2, so 0.1 s in gives 0.5), holds for t seconds while the icon grows by 20 px per second,
	/// then fades out over about 0.2 s. Every phase ends early if Escape clears flashScreen or the
	/// menu is removed from the stack.
	/// </summary>
	IEnumerator WhiteFlash(Texture2D icon, Texture2D bg, float t, int xp, AudioClip clip, string bonusName)
	{
		flashScreen = true;
		float waitfor = 2.0f;
		while (waitfor > 0f)
		{
			waitfor -= Time.unscaledDeltaTime;
			yield return null;
		}
		MainGame.Get.AddMenu(this);
		Time.timeScale = 0.00001f;
		Audio.Get.HudSound(clip);
		HUD.Get.HudEnabled = false;
		if (icon == null)
		{
			Debug.Log("NULL!");
			Debug.Break();
		}
		flash = icon;
		flashbg = bg;
		float fade = 0f;
		while (fade < 0.2f && flashScreen && MainGame.Get.MenuStack.Contains(this))
		{
			fade += Time.unscaledDeltaTime;
			whiteAlpha = fade / 0.2f;
			yield return null;
		}
		float duration = t + Time.unscaledTime;
		while (Time.unscaledTime < duration && flashScreen && MainGame.Get.MenuStack.Contains(this))
		{
			zoom += Time.unscaledDeltaTime * 20;
			yield return null;
		}
		while (fade > 0f && flashScreen && MainGame.Get.MenuStack.Contains(this))
		{
			fade -= Time.unscaledDeltaTime;
			whiteAlpha = fade / 0.2f;
			yield return null;
		}
		// The experience bonus is granted even if the flash was dismissed early.
		if (PlayerSkills.Get && xp != 0)
		{
			PlayerSkills.Get.AddExp(xp);
			MainGame.Get.LeftText(bonusName  + " \n " + xp + "XP");
		}
		// The menu entry stays pushed if the log is open, because the log itself still needs it.
		if (!missionLogEnabled)
		{
			MainGame.Get.RemoveMenu(this);
		}
		HUD.Get.HudEnabled = true;
		flash = null;
		flashbg = null;
		flashScreen = false;
		whiteAlpha = 0f;
		// Restores normal speed and the fixed step of 0.02 s.
		Time.timeScale = 1f;
		Time.fixedDeltaTime = 0.02f;
		yield return null;
	}

	void WhiteWindow(int WindowID)
	{
		GUI.color = new Color(1, 1, 1, whiteAlpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.White);
		if (flashbg)
		{
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), flashbg);
		}
		if (flash)
		{
			// The icon grows by zoom on both axes and shifts by half of it, so it stays centred.
			// Example: a 128 px icon at zoom 40 is drawn 168 px wide with its left edge 84 px left
			// of the screen centre.
			GUI.DrawTexture(new Rect(Screen.width/2f-flash.width/2f-zoom/2f, Screen.height/2f-flash.height/2f-zoom/2f, flash.width+zoom, flash.height+zoom), flash);
		}

		GUI.color = Color.white;
	}

	/// <summary>
	/// Draws nothing while the player is MindContrlling. It lists active missions dimmed to 25%
	/// when untracked and 50% when tracked, shows the selected one at full brightness, and lists
	/// sub-missions only under the selected mission.
	/// </summary>
	void LeftCorner()
	{
		if (Player.Get && Player.Get.MindContrlling) return;
		GUILayout.BeginArea(new Rect(5, 100, 300, Screen.height));
		foreach (Mission mission in this.Missions)
		{
			// Takes the first listed mission as the selection when nothing is selected and the
			// Narrations page is not open.
			if (selectedMission == null && !showNarrations)
			{
				selectedMission = mission;
			}
			// Tests bit IndexOf(mission) of TrackedMissions; for example, a mask of 5 marks the
			// first and third missions as tracked.
			bool tracked = ((this.TrackedMissions & 1 << this.Missions.IndexOf(mission)) == 1 << this.Missions.IndexOf(mission));
			if (mission.active)
			{
				if (tracked)
				{
					GUI.color = Color.white * 0.5f;
				} else {
					GUI.color = Color.white * 0.25f;
				}
				if (selectedMission == mission)
				{
					GUI.color = Color.white;
				}
				GUIH.LabelShd("  " + mission.name.ToUpper());
				if (selectedMission == mission)
				{
					foreach (Mission sub in mission.subMissions)
					{
						if (sub.done)
						{
							GUI.color = Color.white * 0.5f;
						}
						else
						{
							GUI.color = Color.white;
						}
						GUIStyle style = new GUIStyle();
						style.fontSize = 10;
						if (sub.done)
						{
							style.normal.textColor = Color.white * 0.5f;
						} else
						{
							style.normal.textColor = Color.white * 0.7f;
						}
						if (selectedMission == mission)
						{
							style.normal.textColor = style.normal.textColor + Color.white * 0.15f;
						}
						GUILayout.Label("        " + sub.name.ToUpper(), style);
						GUI.color = Color.white * 0.5f;
					}
				}
			}
		}
		GUI.color = Color.white;
		GUILayout.EndArea();
	}

	/// <summary>
	/// Activates each unfinished mission that has at least one prerequisite and whose prerequisites
	/// are all done. Missions with no prerequisites are never activated here.
	/// </summary>
	void CheckInactiveMissions()
	{
		foreach (Mission mission in this.Missions)
		{
			if (!mission.done)
			{
				if (NeededMissionsCleared(mission))
				{
					if (mission.neededMissions.Count > 0)
					{
						mission.Activate();
					}
				}
			}
		}
	}

	bool NeededMissionsCleared(Mission mission)
	{
		foreach (int idx in mission.neededMissions)
		{
			// Prerequisites are stored as 1-based mission numbers.
			if (!Missions[idx-1].done)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Expects 1-based, in-range numbers, which MissionDone has already checked. Any update text
	/// for the sub-mission is appended to the parent's description, and the parent is marked done
	/// once every sub-mission is done.
	/// </summary>
	void CompleteSubMission(int mission, int subMission)
	{
		bool complete = true;
		Missions[mission - 1].subMissions[subMission - 1].Done();
		string updateDesc = Missions[mission - 1].subMissions[subMission - 1].updDesc;
		Debug.Log(updateDesc);
		if (!string.IsNullOrEmpty(updateDesc))
		{
			Missions[mission - 1].largeDescription += "\n\n" + updateDesc;
		}
		foreach (Mission sub in Missions[mission - 1].subMissions)
		{
			if (!sub.done)
			{
				complete = false;
			}
		}
		if (complete)
		{
			Missions[mission - 1].Done();
		}
	}

	MissionIcon tooltipicon = null;
	/// <summary>
	/// Lists active, unfinished missions as buttons on the left and shows the selected mission's
	/// icons, title and scrolling description on the right, or else the Narrations or Tutorial
	/// page. Choosing a page clears the mission selection, and choosing a mission closes both
	/// pages.
	/// </summary>
	void ChapterLogWindow(int windowID)
	{
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		{
			GUILayout.BeginVertical(GUILayout.Width(250));
			{
				GUIStyle style = new GUIStyle(MainGame.Get.MenuSkin.GetStyle("Button"));
				style.alignment = TextAnchor.MiddleRight;
				style.fontSize = 40;
				style.normal.textColor = Color.red;
				GUILayout.Box(HUD.Get.LuciusLogo, GUILayout.Height(75), GUILayout.Width(250));
				style.fontSize = 10;
				GUILayout.Label("THE PROPHECY", style, GUILayout.Width(250));
				GUILayout.Label(Application.loadedLevelName.Replace("_", " "), style, GUILayout.Width(250));
				GUILayout.Space(10);
				style.normal.textColor = Color.white;
				GUILayout.Label("CURRENTLY ACTIVE MISSIONS", style);

				GUILayout.Space(20);
				style.fontSize = 16;
				foreach (Mission mission in this.Missions)
				{
					if (selectedMission == null && !showNarrations)
					{
						selectedMission = mission;
					}
					if (mission.active && !mission.done)
					{
						string name = mission.name;
						// Long names are cut to 20 characters plus "..."; a 25-character name
						// becomes 23 characters.
						if (name.Length  > 20)
						{
							name = name.Remove(20);
							name += "...";
						}
						if (selectedMission == mission)
						{
							style.normal.background = HUD.Get.Black;
							GUI.color = Color.white;
						} else {
							GUI.color = Color.white * 0.5f;
						}
						if (GUILayout.Button(name.ToString().ToUpper(), style, GUILayout.Width(250)))
						{
							selectedMission = mission;
							showNarrations = false;
							showManual = false;
						}
						GUI.color = Color.white;
						style.normal.background = null;
					}

				}
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label("_____________________");
				GUILayout.EndHorizontal();
				if (GUILayout.Button("NARRATIONS", style, GUILayout.Width(250)))
				{
					selectedMission = null;
					showNarrations = true;
					showManual = false;
					// Starts the scroll 50 px per entry down, so it opens near the newest entries
					// at the end of the list.
					NarScrollV = new Vector2(0, 50 * narrations.Count);
				}
				if (GUILayout.Button("TUTORIAL", style, GUILayout.Width(250)))
				{
					selectedMission = null;
					showManual = true;
					showNarrations = false;
					NarScrollV = new Vector2(0, 50 * manual.Count);
				}
			}
			GUILayout.EndVertical();

			GUILayout.Space(10);

			GUILayout.Box(HUD.Get.Breakline, GUILayout.Height(300));

			GUILayout.Space(10);

			GUILayout.BeginVertical();
			GUILayout.Space(5);

			GUILayout.BeginHorizontal(); // Icons!
			if (selectedMission != null)
			{
				foreach (MissionIconSelect icon in selectedMission.icons)
				{
					GUILayout.BeginHorizontal(GUILayout.Width(50));
					if (icon.GetIcon().texture)
					{
						GUILayout.Box(icon.GetIcon().texture, GUILayout.Width(50));
					}
					GUILayout.Space(10);
					GUILayout.EndHorizontal();
					// Hover is tested only on Repaint, the event in which GetLastRect reports the
					// real layout rectangle.
					if (Event.current.type == EventType.Repaint)
					{
						if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
						{
							this.tooltipicon = icon.GetIcon();
						}
					}
				}
			}
			GUILayout.EndHorizontal();
			GUILayout.Space(5);
			GUI.color = Color.red;
			if (selectedMission != null)
			{
				GUILayout.Label(selectedMission.name, GUILayout.Width(350));
			}
			else if (showNarrations)
			{
				GUILayout.Label("Narrations", GUILayout.Width(350));
			}
			else if (showManual)
			{
				GUILayout.Label("Tutorial", GUILayout.Width(350));
			}
			GUI.color = Color.white;
			GUILayout.Space(20);
			if (showNarrations)
			{
				NarScrollV = GUILayout.BeginScrollView(NarScrollV, GUILayout.Width(350), GUILayout.Height(270));
				NarrationWindow();
			}
			else if (showManual)
			{
				NarScrollV = GUILayout.BeginScrollView(NarScrollV, GUILayout.Width(350), GUILayout.Height(270));
				ManualWindow();
			}
			else if (selectedMission != null)
			{
				selectedMission.ScrollV = GUILayout.BeginScrollView(selectedMission.ScrollV, GUILayout.Width(350), GUILayout.Height(270));
				GUILayout.Label(selectedMission.largeDescription, GUILayout.Width(330));
			}
			GUILayout.EndScrollView();
			GUILayout.EndVertical();
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		// Uses a fixed screen position rather than the layout, and closes the log through Toggle.
		if (GUI.Button(new Rect(Screen.width/2-100, Screen.height-200, 200, 50), "CONTINUE"))
		{
			Toggle();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();

		// Drawn last so the tooltip appears above the window's other controls.
		ToolTip();
	}
	void NarrationWindow()
	{
		foreach (string narration in narrations)
		{
			GUIStyle narrationStyle = new GUIStyle();
			narrationStyle.normal.background = null;
			narrationStyle.alignment = TextAnchor.UpperLeft;
			narrationStyle.normal.textColor = Color.white;
			narrationStyle.wordWrap = true;
			narrationStyle.fontSize = 10;
			narrationStyle.padding.right = 5;
			GUILayout.Label(narration, narrationStyle, GUILayout.Width(325));
			GUILayout.Label(string.Empty, GUILayout.Height(25));
		}
	}

	void ManualWindow()
	{
		foreach (string entry in manual)
		{
			// Text before the first '-' is the upper-cased heading, and the text after it, with
			// newlines removed, is the body. Anything after a second '-' is not shown. Example:
			// "Jump-Press space" gives "JUMP" above "Press space".
			string[] nParts = entry.Split('-');

			GUIStyle entryStyle = new GUIStyle();
			entryStyle.normal.background = null;
			entryStyle.alignment = TextAnchor.UpperLeft;
			entryStyle.normal.textColor = Color.white;
			entryStyle.wordWrap = true;
			entryStyle.fontSize = 10;
			entryStyle.padding.right = 5;
			GUILayout.Label(nParts[0].ToString().ToUpper(), entryStyle, GUILayout.Width(325));
			entryStyle.normal.textColor = Color.white * 0.5f;
			if (nParts.Length > 1)
			{
				string n = nParts[1].Replace("\n", string.Empty);
				GUILayout.Label(n.ToString(), entryStyle, GUILayout.Width(325));
			}
			GUILayout.Label(string.Empty, GUILayout.Height(25));
		}
	}

	/// <summary>
	/// Draws the box at the cursor for the icon captured this frame, then clears it, so it
	/// disappears on the first frame the cursor leaves every icon.
	/// </summary>
	void ToolTip()
	{
		Vector2 MousePos = Event.current.mousePosition;
		// In the bottom fifth of the screen the box is lifted 125 px; at 1080 px high, that
		// applies once the cursor is below 864 px.
		if (MousePos.y > Screen.height * 0.80f)
		{
			MousePos.y -= 125;
		}

		Rect rect = new Rect(MousePos.x, MousePos.y, 300, 75);
		if (tooltipicon != null)
		{
			GUI.color = Color.white * 0.75f;
			GUIStyle tooltipStyle = new GUIStyle();
			tooltipStyle.normal.background = HUD.Get.Black;
			GUI.Box(rect, string.Empty, tooltipStyle);
			GUI.Box(new Rect(MousePos.x + 5, MousePos.y + 5, 75, 75), tooltipicon.texture);
			GUI.color = Color.white;
			GUI.Label(new Rect(MousePos.x + 75, MousePos.y, 100, 20), tooltipicon.name.ToString());
			tooltipStyle.normal.background = null;
			tooltipStyle.alignment = TextAnchor.UpperLeft;
			tooltipStyle.normal.textColor = Color.white;
			tooltipStyle.wordWrap = true;
			tooltipStyle.fontSize = 10;
			GUI.Label(new Rect(MousePos.x + 80, MousePos.y + 15, 195, 75), string.Empty + tooltipicon.description, tooltipStyle);
		}
		this.tooltipicon = null;
	}

	/// <summary>
	/// Shows the level name and MainGame's statistics; Continue closes the end screen through
	/// ToggleEndScreen, which removes this menu, and then loads NextLevel.
	/// </summary>
	void ChapterCompleteWindow(int windowID)
	{
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		{
			GUILayout.BeginVertical(GUILayout.Width(250));
			{
				GUIStyle style = new GUIStyle(MainGame.Get.MenuSkin.GetStyle("Button"));
				style.alignment = TextAnchor.MiddleRight;
				style.fontSize = 40;
				style.normal.textColor = Color.red;
				GUILayout.Box(HUD.Get.LuciusLogo, GUILayout.Height(75), GUILayout.Width(250));
				style.fontSize = 10;
				GUILayout.Label("THE PROPHECY", style, GUILayout.Width(250));
				GUILayout.Space(10);
				style.normal.textColor = Color.white;
				GUILayout.Label(Application.loadedLevelName.Replace("_", " ").ToUpper(), style, GUILayout.Width(250));
				GUILayout.Space(20);
				style.fontSize = 16;
			}
			GUILayout.EndVertical();
			GUILayout.Space(10);
			GUILayout.Box(HUD.Get.Breakline, GUILayout.Height(300));
			GUILayout.Space(10);

			GUILayout.BeginVertical();
			GUILayout.Space(5);
			GUILayout.BeginHorizontal();

			GUILayout.BeginVertical();
			GUIStyle titleStyle = new GUIStyle(MainGame.Get.MenuSkin.GetStyle("Button"));
			titleStyle.alignment = TextAnchor.MiddleCenter;
			titleStyle.fontSize = 30;
			titleStyle.normal.textColor = Color.red;
			GUILayout.Label("LEVEL COMPLETE!", titleStyle);
			titleStyle.fontSize = 16;
			titleStyle.normal.textColor = Color.white;
			GUILayout.Label(Application.loadedLevelName.Replace("_", " ").ToUpper(), titleStyle);
			GUILayout.Space(5);
			MainGame.Get.logger.DrawStatistics();
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			GUI.color = Color.red;
			GUI.color = Color.white;
			GUILayout.Space(20);
		}
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		if (GUILayout.Button("CONTINUE"))
		{
			ToggleEndScreen();
			ChapterComplete();
		}
	}
}
