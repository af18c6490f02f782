/*
 * Provides a runtime debug overlay: an FPS readout, a debug window and a level loader window
 * toggled from the keyboard, a repeating count of game objects, renderers and rigidbodies, and a
 * timed message in the middle of the screen. Update reads hotkeys and flips flags, and OnGUI draws
 * whatever those flags enable. The counting runs as a coroutine that fills counters for OnGUI to
 * display. Most hotkeys work only while a Player exists and the build is a debug build or MainGame
 * reports DebugBuild. The instance is exposed through Get and survives scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebugMenu : MonoBehaviour {

	public GUISkin DebugSkin;
	public bool debugVisible = true;
	public bool menuEnabled;
	/// <summary>
	/// Applied in Start only when below 1; values of 1 or more leave the engine time scale
	/// untouched.
	/// </summary>
	public float TimeScale = 1.0f;

	private float timeA;
	public int fps;
	public int lastFPS;

	/// <summary>
	/// Set in Start and set again in Update if lost, so Get is null until one of these has run.
	/// </summary>
	private static DebugMenu _instance;
	public static DebugMenu Get {
		get {
			return _instance;
		}
	}

	private int GOcount;
	private int aGOcount;
	private int RBcount;
	private int aRBcount;
	private int sRBcount;
	private int Rcount;
	private int aRcount;
	private bool showActiveRigids;

	private Vector2 scrollv = Vector2.zero;
	private string dynamicBodyNames = string.Empty;
	
	private bool updatingCounts = false;

	private bool showfps;

	/// <summary>
	/// Spreads the expensive object queries over several frames with a yield between each. The
	/// Resources query also counts inactive objects, while FindObjectsOfType counts only active
	/// ones. The loop repeats roughly once a second until F11 clears updatingCounts.
	/// </summary>
	IEnumerator GetObjectsInWorld()
	{
		while (updatingCounts && Application.isPlaying) {
			GOcount = Resources.FindObjectsOfTypeAll(typeof(GameObject)).Length;
			yield return null;
			aGOcount = FindObjectsOfType(typeof(GameObject)).Length;
			yield return null;
			
			Rcount = Resources.FindObjectsOfTypeAll(typeof(Renderer)).Length;
			yield return null;
			aRcount = FindObjectsOfType(typeof(Renderer)).Length;
			yield return null;
			
			RBcount = Resources.FindObjectsOfTypeAll(typeof(Rigidbody)).Length;
			yield return null;
			Rigidbody[] rbs = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[]; 
			aRBcount = rbs.Length;

			yield return new WaitForEndOfFrame();
			// Dynamic means non-kinematic and awake, and the list of names is rebuilt from scratch
			// on each pass.
			dynamicBodyNames = string.Empty;
			sRBcount = 0;
			for (int i = 0; i < rbs.Length; i++) {
				if (!rbs[i].isKinematic && !rbs[i].IsSleeping()) {
					if (rbs[i].gameObject.name.Contains("Jnt")) {
						Debug.LogError(rbs[i].transform.name + " " + rbs[i].transform.position);
					}
					dynamicBodyNames += rbs[i].gameObject.name + "\n";
					sRBcount++;
				}
			}
			yield return new WaitForSeconds(1);
		}
	}

	void OnLevelWasLoaded(int level)
	{
		timeA = 0;
		fps = 0;
	}

	// Use this for initialization
	void Start () 
	{
		_instance = this;
		DontDestroyOnLoad(this);
		// A value of 0.5 gives a fixed step of 0.01, so physics runs the same number of steps per
		// scaled second as at normal speed.
		if (TimeScale < 1) {
			Time.timeScale = TimeScale;
			Time.fixedDeltaTime = 0.02f * Time.timeScale;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (_instance == null)
			_instance = this;
	
		countFps();

		if (Input.GetKeyDown(KeyCode.F10))
			showfps = !showfps;

		if (Player.Get) {
			if (Debug.isDebugBuild || MainGame.Get.DebugBuild) {
				if (Input.GetKeyDown (KeyCode.F6))
					Application.targetFrameRate--;
				
				if (Input.GetKeyDown (KeyCode.F7))
					Application.targetFrameRate++;
					
				if (Input.GetKeyDown (KeyCode.F1))
					menuEnabled = !menuEnabled;
				
				if (Input.GetKeyDown (KeyCode.F11)) {
					if (!updatingCounts)
					{
						updatingCounts = true;
						StartCoroutine(GetObjectsInWorld());
					}
					else
						updatingCounts = false;
				}
				
				if (menuEnabled) {
					if(Input.GetKeyDown(KeyCode.KeypadPlus)) {
						// The step depends on frame time: at 60 fps one press changes the scale by
						// about 0.17.
						Time.timeScale += Time.deltaTime * 10;
					}
					if(Input.GetKeyDown(KeyCode.KeypadMinus)) {
						Time.timeScale -= Time.deltaTime * 10;
					}				
				}
			}
		}
	}

	private void countFps()
	{
		// Counts frames until more than one second of unscaled time has built up, then publishes
		// the count plus the crossing frame to lastFPS and starts over.
		if (timeA <= 1)
		{
			fps++;
			timeA += Time.unscaledDeltaTime;
		}
		else
		{
			lastFPS = fps + 1;
			timeA = 0;
			fps =  0;
		}
	}

	void OnGUI() 
	{
		GUI.skin = DebugSkin;
		if (showfps) {
			GUILayout.BeginArea (new Rect (80, 0, 150, 25));
			GUILayout.Label ("Fps:" + lastFPS + "/" + Application.targetFrameRate + " ");
			GUILayout.EndArea ();
		}
		
		if (menuEnabled) {
			GUILayout.Window(99, new Rect(20,20,200,400), DebugWindow, "Debug Window");
			GUILayout.Window(98, new Rect(Screen.width - 210,20,200,400),LevelWindow, "Level Loader Window");
		}
		
		if (updatingCounts) {
			GUILayout.BeginArea (new Rect(Screen.width-310, 30, 300, 700));
			GUILayout.Label(string.Format("[GameObjects] Total: {0} Active: {1}",GOcount,aGOcount));
			GUILayout.BeginHorizontal();
			GUILayout.Label(string.Format("[Rigidbodies] Total: {0} Active: {1} Dynamic: {2}",RBcount,aRBcount,sRBcount));
			if (GUILayout.Button("show"))
				showActiveRigids = !showActiveRigids;
			GUILayout.EndHorizontal();
			GUILayout.Label(string.Format("[Renderers]   Total: {0} Active: {1}",Rcount,aRcount));

			if (showActiveRigids)
			{
				scrollv = GUILayout.BeginScrollView (scrollv);
				GUILayout.TextArea (dynamicBodyNames);
				GUILayout.EndScrollView();
			}
			GUILayout.EndArea ();
		}
		
		// The countdown runs inside OnGUI using deltaTime, and Console starts it at 5.
		if (consoleMessageTimer > 0) {
			consoleMessageTimer -= Time.deltaTime;
			GUI.Label(new Rect(Screen.width / 2 -250, Screen.height/2-100, 500, 200), consoleMessage);
		}
	}

	string consoleMessage = string.Empty;
	float consoleMessageTimer = 0;

	public void Console(string message) {
		consoleMessageTimer = 5;
		consoleMessage = message;
	}

	void DebugWindow(int WindowID) {
		GUILayout.Label("Use +- To change speed");
		if (GUILayout.Button("Reload")) {
			menuEnabled = false;
			// Returns to scene 0 and resets game and menu state so that the main menu shows.
			Application.LoadLevel(0);
			MainGame.Get.GameHasStarted = false;
			MainMenu.Get.menustate = MainMenu.MenuState.MAIN;
			MainMenu.Get.state = MainMenu.State.MENU;
		}
		if (GUILayout.Button("Quit"))
			Application.Quit();
		if (GUILayout.Button("Add Skillpoints"))
			SkillEditor.Get.SkillPoints ++;
		if (GUILayout.Button("Reset Skills")) {
			SkillEditor.Get.Reset();
			SkillEditor.Get.SkillPoints = 0;
			SkillEditor.Get.DeleteSkillFile();
		}
		
		if (GUILayout.Button("Add Debug Weapon"))
		{
			Camera.main.gameObject.AddComponent<LuciusSlicer>();
		}
	}
	
	private int selectedLevel;
	private Vector2 scroll = Vector2.zero;
	public void LevelWindow(int WindowID) {
		if (GUILayout.Button("Load")) {
			menuEnabled = false;
			// Grid index 0 maps to scene 1, so scene 0 is never offered here.
			Application.LoadLevel(selectedLevel + 1);
			MainGame.Get.GameHasStarted = false;
			MainMenu.Get.menustate = MainMenu.MenuState.MAIN;
			MainMenu.Get.state = MainMenu.State.MENU;
		}
		
		scroll = GUILayout.BeginScrollView(scroll);
		List<string> levelnames = new List<string>();
		// Integer division: with 12 scenes only two chapters of five names are listed, and the
		// leftover scenes get no entry.
		for(int i = 0; i < Application.levelCount/5; i ++){
			for(int j = 0; j < 5; j ++){
			levelnames.Add("Chapter0" + (i+1) + "Level0" + (j+1));
			}
		}
		selectedLevel = GUILayout.SelectionGrid(selectedLevel, levelnames.ToArray(), 1);
		GUILayout.EndScrollView();
	}
}
