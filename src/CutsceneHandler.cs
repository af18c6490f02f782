/*
 * Plays full-screen video cutscenes through an AVPro movie component and shows subtitles timed by
 * frame. LoadCutscene builds the movie file name from the loaded level and the cutscene name,
 * loads it, reads an optional subtitle file and marks a cutscene as running; PlayCutscene then
 * starts playback, sets the video volume and mutes other audio. While a cutscene plays, LateUpdate
 * almost stops game time, shows each subtitle when its frame comes, and calls Stop when the movie
 * ends or escape is pressed. Stop unloads the movie and restores time, music, volume and the main
 * camera, and Update fades the picture out near the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class CutSubtitle
{
	public string text;

	public int frame;

	public CutSubtitle()
	{
	}
}

public class CutsceneHandler : MonoBehaviour
{
	public GameObject TrailerCamera;

	public bool cutsceneIsPlaying;

	private AVProWindowsMediaMovie avplayer;

	public GameObject playerobj;

	public List<CutSubtitle> Subtitles = new List<CutSubtitle>();

	/// <summary>
	/// Index of the next subtitle to show; only that one is checked, so subtitles must be ordered
	/// by frame.
	/// </summary>
	private int cursub;

	private FileInfo subtitlefile;

	private AVProWindowsMediaGUIDisplay avdisplay;

	private Color avdisplaycolor;

	public bool fadeout = true;

	private static CutsceneHandler _instance = null;

	public CutsceneHandler()
	{
	}

	/// <summary>
	/// Searches the scene until Start registers the instance.
	/// </summary>
	public static CutsceneHandler Get
	{
		get
		{
			if (CutsceneHandler._instance == null)
			{
				CutsceneHandler._instance = (UnityEngine.Object.FindObjectOfType(typeof(CutsceneHandler)) as CutsceneHandler);
			}
			return CutsceneHandler._instance;
		}
	}

	private void Start()
	{
		CutsceneHandler._instance = this;
		this.avplayer = Camera.main.GetComponent<AVProWindowsMediaMovie>();
		if (!Application.isEditor)
		{
			// Builds read movies from a media folder relative to the working directory, and the
			// editor reads them from the project's assets.
			this.avplayer._folder = "./media";
		}
		else
		{
			this.avplayer._folder = "Assets/Assets/Video";
		}
	}

	/// <summary>
	/// Each line is "frame|text"; lines without '|' are skipped, text after a second '|' is
	/// dropped, and an unparsable frame becomes 0. Subtitles are appended to the list, which LoadCutscene
	/// empties first.
	/// </summary>
	private void ReadSubtitles()
	{
		if (this.subtitlefile != null)
		{
			using (TextReader tr = this.subtitlefile.OpenText())
			{
				string text = tr.ReadToEnd();
				string[] lines = text.Split(new char[]
				{
					'\n'
				});
				for (int i = 0; i < lines.Length; i++)
				{
					string line = lines[i];
					string[] split = line.Split(new char[]
					{
						'|'
					});
					if (split.Length > 1)
					{
						CutSubtitle nsub = new CutSubtitle();
						int.TryParse(split[0], out nsub.frame);
						nsub.text = split[1];
						this.Subtitles.Add(nsub);
					}
				}
			}
		}
		else
		{
			Debug.Log("Couldn not find subtitle file");
		}
	}

	private void CheckSub()
	{
		// At most one subtitle is shown per frame, and cursub moves past it, so each line is shown
		// once.
		if (this.Subtitles.Count > this.cursub && this.avplayer.MovieInstance.DisplayFrame >= this.Subtitles[this.cursub].frame)
		{
			MainGame.Get.Subtitles(this.Subtitles[this.cursub++].text, 185f, true);
		}
	}

	private void Update()
	{
		if (this.avplayer == null)
		{
			this.avplayer = Camera.main.GetComponent<AVProWindowsMediaMovie>();
		}
		else if (this.fadeout)
		{
			this.CheckFadeOut();
		}
	}

	private void LateUpdate()
	{
		if (this.avplayer == null)
		{
			return;
		}
		if (this.cutsceneIsPlaying)
		{
			this.CheckSub();
			if (this.avplayer.MovieInstance.IsFinishedPlaying)
			{
				this.Stop();
				return;
			}
			if (this.avplayer.MovieInstance.IsPlaying)
			{
				// A time scale of 0.00001 almost stops gameplay while the movie runs; Stop sets it
				// back to 1.
				Time.timeScale = 1E-05f;
				if (MainGame.Get.CheckEscape(this, false))
				{
					this.Stop();
				}
			}
		}
	}

	private void CheckFadeOut()
	{
		// Fires in the last 60 frames. The first such frame only finds the display and saves its
		// colour; later frames turn on alpha blending and subtract from every channel each
		// unscaled second, since scaled time is almost stopped.
		if (this.avplayer.MovieInstance != null && this.avplayer.MovieInstance.DisplayFrame > this.avplayer.MovieInstance.DurationFrames - 60u)
		{
			if (this.avdisplay == null)
			{
				this.avdisplay = this.avplayer.GetComponent<AVProWindowsMediaGUIDisplay>();
				if (this.avdisplay != null)
				{
					this.avdisplaycolor = this.avdisplay._color;
				}
			}
			else
			{
				this.avdisplay._alphaBlend = true;
				this.avdisplay._color -= Color.white * Time.unscaledDeltaTime;
			}
		}
	}

	/// <summary>
	/// Ignores name and reports whether any cutscene is playing.
	/// </summary>
	public bool isCutsceneRunning(string name)
	{
		return this.cutsceneIsPlaying;
	}

	public void Stop()
	{
		this.avplayer.UnloadMovie();
		this.cutsceneIsPlaying = false;
		MainGame.Get.RemoveMenu(this);
		Time.timeScale = 1f;
		MainGame.Get.EnableCloth();
		MusicManager.Get.Play();
		MainGame.Get.CutsceneRunning = false;
		// Restores the listener volume that PlayCutscene set to zero, taking it from the profile's
		// sfx volume.
		AudioListener.volume = MainGame.Get.SelectedProfile.options.a_sfxvolume;
		if (MainCamera.Get && MainCamera.Get.GetComponent<Camera>())
		{
			MainCamera.Get.GetComponent<Camera>().enabled = true;
		}
	}

	public bool LoadCutscene(string name)
	{
		if (this.avplayer == null)
		{
			this.avplayer = MainGame.Get.GetComponent<AVProWindowsMediaMovie>();
		}
		Debug.Log(string.Concat(new string[]
		{
			"Trying to load: ",
			this.avplayer._folder,
			"/",
			Application.loadedLevelName,
			"_",
			name.ToLower(),
			".mov.bin"
		}));
		// The movie file is the level name, an underscore and the lowercased name plus .wmv.bin,
		// e.g. level Intro and name Boat give Intro_boat.wmv.bin.
		this.avplayer._filename = Application.loadedLevelName + "_" + name.ToLower() + ".wmv.bin";
		if (this.avplayer.LoadMovie(true))
		{
			if (Application.isEditor)
			{
				// Subtitles sit next to the movie in the editor, and in a media folder beside the
				// data folder in builds.
				this.subtitlefile = new FileInfo(string.Concat(new string[]
				{
					this.avplayer._folder,
					"/",
					Application.loadedLevelName,
					"_",
					name.ToLower(),
					".subs"
				}));
			}
			else
			{
				this.subtitlefile = new FileInfo(string.Concat(new string[]
				{
					Application.dataPath,
					"/../media/",
					Application.loadedLevelName,
					"_",
					name.ToLower(),
					".subs"
				}));
			}
			// Subtitles, their index and the fade colour from any earlier cutscene are reset
			// before the new file is read.
			this.Subtitles.Clear();
			this.cursub = 0;
			if (this.avdisplay != null)
			{
				this.avdisplay._color = this.avdisplaycolor;
			}
			if (this.subtitlefile.Exists)
			{
				this.ReadSubtitles();
			}
			else
			{
				Debug.LogWarning(Application.loadedLevelName + "_" + name.ToLower() + ".subs");
			}
			this.cutsceneIsPlaying = true;
			MainGame.Get.CutsceneRunning = true;
			MainGame.Get.DisableCloth();
			MainGame.Get.AddMenu(this);
			Debug.Log("Movie loaded");
			return true;
		}
		// When loading fails, only CutsceneRunning is cleared; no menu is added and false is
		// returned.
		MainGame.Get.CutsceneRunning = false;
		return false;
	}

	private void OnGUI()
	{
		if (Application.isEditor && this.cutsceneIsPlaying)
		{
			GUI.depth = -1;
			GUILayout.Label("Cutscene frame: " + this.avplayer.MovieInstance.DisplayFrame);
			GUI.depth = 0;
		}
	}

	public void PlayCutscene()
	{
		this.avplayer.Play();
		// Video volume is the profile setting doubled, e.g. 0.5 gives 1.
		this.avplayer._volume = MainGame.Get.SelectedProfile.options.a_videovolume * 2f;
		MusicManager.Get.StopAll();
		AudioListener.volume = 0f;
	}
}
