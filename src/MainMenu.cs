/*
 * Runs the game's front end as one component that survives scene loads: the startup splash and
 * prologue movies, the loading screen, and the immediate-mode menu windows for profiles, new game,
 * save and load, options, stats, credits, debug and quit. Two enums drive it: State picks what
 * OnGUI draws at the top level, and MenuState picks which sub-window the menu shows. Changes
 * between them run as coroutines (StateChange, MenuChange) that fade alpha, windowAlpha and
 * mainwindowAlpha with unscaled time, so they keep working while the in-game menu holds time
 * almost frozen. Update handles escape toggling, the end of level loads and gamepad navigation
 * through the shared selectedMainbutton cursor, which each window clamps to its own row count.
 * Settings, profiles and saves are read from and written to MainGame.Get's selected profile and
 * save manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System;
using System.IO;

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Character class of symbols stripped from typed profile names in ProfileWindow: underscore,
    /// tilde, hash, percent, ampersand, asterisk, braces, slash, colon, angle brackets, question
    /// mark, pipe, double quote and hyphen. Keeping underscore out matters because ListSaveFiles
    /// splits save file names on '_' and expects the profile name as the first of exactly three
    /// parts.
    /// </summary>
    const string illegals = @"[_\~#%&*{}/:<>?|""-]";
    public bool GUIMENU;
    /// <summary>
    /// Top-level mode. OnGUI switches on it to choose between the movie windows, the loading screen
    /// and the menu, and Update reads it for escape handling. StateChange assigns it at once,
    /// before its fade runs.
    /// </summary>
    public State state;
    /// <summary>
    /// Which sub-window the menu shows. MenuChange only assigns it at the midpoint of a fade, after
    /// windowAlpha has reached 0, so the old window keeps being drawn while it fades out.
    /// </summary>
    public MenuState menustate = MenuState.MAIN;
    /// <summary>
    /// The sub-window shown before the most recent real change of menustate; ConfirmWindow returns
    /// here on either answer.
    /// </summary>
    public MenuState lastMenuState;

    //UI
    public float alpha = 0;
    /// <summary>
    /// Opacity of the sub-windows and their dark backdrop, moved between 0 and 1 by MenuChange;
    /// StartRoutine also raises it during the final fade into the menu.
    /// </summary>
    public float windowAlpha;
    /// <summary>
    /// Opacity of the in-game main window contents; StateChange raises it to at least 1.
    /// </summary>
    public float mainwindowAlpha;
    /// <summary>
    /// Profile slots listed by ProfileWindow. OnDestroy sets it to null and Awake makes a new empty
    /// list when it finds null.
    /// </summary>
    public List<Profile> profiles = new List<Profile>();
    private float music = 0.5f;
    private float sfx = 0.5f;
    private float voice = 0.5f;
    private bool invert;
    private float sens;

    //Backdrop
    private Quaternion nextRot;
    /// <summary>
    /// Time.time at which LivingCam picks its next random target rotation; nextRot, above, holds
    /// that target.
    /// </summary>
    private float nextTime = 0;

    //Confirm
    private delegate void ConfEvent();
    /// <summary>
    /// Action that ConfirmWindow runs once on accept and drops on decline; ProfileWindow's delete
    /// button sets it before switching to CONFIRM.
    /// </summary>
    private ConfEvent confEvent;

    //Instance
    private static MainMenu _instance = null;
    /// <summary>
    /// Static access for other components. The field is set in Awake, set again by Update whenever
    /// it is null, and cleared in OnDestroy.
    /// </summary>
    public static MainMenu Get { get { return _instance; } }

    //State
    private bool levelChanged;

    //Selection
    public int selectedMainbutton = 0;
    public int selectedSubButton = 0;
    /// <summary>
    /// Seconds since the last accepted gamepad action, grown with unscaled time and reset to 0 by
    /// each action; the windows compare it with 0.1, 0.2, 0.25 or 0.5 so a held stick or button
    /// doesn't fire on every frame. selectedMainbutton, declared above, is the gamepad cursor that
    /// every window reads and clamps to its own row count.
    /// </summary>
    public float nextButtonChange;
    /// <summary>
    /// Loading-screen hints. StateChange picks randtip as an index into this list and the LOADING
    /// screen reads Tips[randtip] directly, so the list needs at least one entry.
    /// </summary>
    public List<string> Tips = new List<string>();
    private int randtip;

    //Player
    private string plrname = "PLAYER 1";

    //Game fade
    float gamealpha;

    //Cutscene
    private bool cutstarted;

    //Save file
    struct SaveInfo
    {
        /// <summary>
        /// SaveInfo is one row of the save list, parsed from a file name of the form
        /// profile_name_level: Name and Level are the second and third parts, and SaveTime is the
        /// file's last write time, used for sorting and shown as "dd MMM HH:mm".
        /// </summary>
        public string Name;
        public string Level;
        public DateTime SaveTime;
        public SaveInfo(string name, string level, DateTime time)
        {
            Name = name;
            Level = level;
            SaveTime = time;
        }
    }
    /// <summary>
    /// Rows shown by the load and save windows, rebuilt by ListSaveFiles when MenuChange enters
    /// LOAD or SAVE and kept newest first; saveSelection and saveindex are positions in this list.
    /// </summary>
    List<SaveInfo> SaveGames = new List<SaveInfo>();
    /// <summary>
    /// Index of the highlighted row in the load window; LoadGame checks it against SaveGames.Count
    /// before its accept button loads that row.
    /// </summary>
    int saveSelection;
    /// <summary>
    /// Gamepad load request, set by a second confirm press on the already selected row and consumed
    /// at the top of the next LoadGame call.
    /// </summary>
    bool load;
    public Vector2 scrollV = Vector2.zero;

    //Save game
    bool savingGame;
    /// <summary>
    /// Row the save window will write. Picking an existing row stores its position; "New Save"
    /// stores SaveGames.Count, so the accept step appends instead of replacing. savingGame,
    /// declared above, switches the window from the list to the name field.
    /// </summary>
    int saveindex;
    private string saveName = string.Empty;
    /// <summary>
    /// Reserved save names. The save window refuses them, comparing in lowercase, and
    /// ListSaveFiles(true) hides saves with these names so they can't be picked as targets.
    /// </summary>
    string[] occupiedNames = { "autosave", "start", "quicksave" };
    /// <summary>
    /// Gamepad accept request for the save window, set by confirm on the accept row and consumed by
    /// the next non-Repaint pass of SaveGame.
    /// </summary>
    bool save;
    /// <summary>
    /// Tab index shared by StatsWindow and OptionsWindow; nothing shown resets it when the menu
    /// changes, so a tab chosen in one window carries into the other.
    /// </summary>
    int selectedTab;

    //Stats window
    float tmpGraph = 2;

    //Subtitles
    int cursub;
    /// <summary>
    /// Subtitle file for the current movie, resolved by ReadSubtitles.
    /// </summary>
    FileInfo subtitlefile;
    /// <summary>
    /// Cues read from that file and shown in order by CheckSub, which walks them with cursub.
    /// </summary>
    public List<CutSubtitle> Subtitles = new List<CutSubtitle>();
    /// <summary>
    /// Last quality preset GraphicsOptions saw; when the quality slider lands on another level,
    /// SetQuality rewrites the detail settings. Because it starts at High, the first draw with any
    /// other stored level also counts as a change.
    /// </summary>
    GraphicQuality lastquality = GraphicQuality.High;
    /// <summary>
    /// Copy of the profile options taken when OptionsWindow first draws. Back writes it back,
    /// undoing live slider edits, and ApplyOptions refreshes it with the accepted values;
    /// is_tmpOptions marks whether a copy is held.
    /// </summary>
    public Options tmpOptions = new Options();
    bool is_tmpOptions = false;

    //Profile
    bool profileNaming = false;
    /// <summary>
    /// Set once ProfileWindow has called ClearProfiles after finding no created profile, so that
    /// call isn't repeated on every GUI pass; the delete confirmation clears it again.
    /// profileNaming, above, switches ProfileWindow from the slot buttons to the name field.
    /// </summary>
    bool profilesCleared = false;

    void Awake()
    {
        // OnDestroy leaves profiles null, so a new list is made here before anything reads it.
        if (profiles == null)
        {
            profiles = new List<Profile>();
        }

        // When more than one MainGame component exists in the loaded scenes, this object is
        // destroyed. Destroy takes effect at the end of the frame, so the following lines still
        // run for it and it still becomes _instance for now.
        UnityEngine.Object[] obj = FindObjectsOfType(typeof(MainGame));
        if (obj.Length > 1)
        {
            Destroy(gameObject);
        }
        // Keeps the menu alive across level loads; OnLevelWasLoaded depends on this to react to
        // each new scene.
        DontDestroyOnLoad(gameObject);
        _instance = this;
    }

    void Start()
    {
        // A fresh launch into the Menu scene during its first second plays the splash and prologue
        // movies. Any other start goes straight to LOADING with levelChanged set, and Update's
        // loading branch fades into GAME once the save manager is no longer loading.
        if (Time.time < 1 && Application.loadedLevelName == "Menu")
        {
            StartCoroutine(StartRoutine());
        }
        else
        {
            levelChanged = true;
            alpha = 0;
            state = State.LOADING;
            MainGame.Get.GameHasStarted = true;
        }
        // With a Steam interface available, the persona name replaces the default "PLAYER 1" that
        // seeds the profile name field.
        if (Steamworks.SteamInterface != null && Steamworks.SteamInterface.IsAvailable)
        {
            plrname = Steamworks.SteamInterface.Friends.GetPersonaName();
        }

    }

    void OnDestroy()
    {
        _instance = null;
        profiles = null;
    }

    void Update()
    {
        // Restores the static instance if it was cleared while this object is alive.
        if (_instance == null)
        {
            _instance = this;
        }
        // Movie skipping and subtitle display both need a per-frame check, apart from GUI events.
        CheckSkips();
        CheckSub();

        // The backdrop drift only runs for the in-game menu.
        if (MainGame.Get && MainGame.Get.GameHasStarted && state == State.MENU)
        {
            LivingCam();
        }

        // Unscaled time keeps the gamepad throttle working while the in-game menu holds
        // Time.timeScale near 0.
        nextButtonChange += Time.unscaledDeltaTime;
        // The vertical stick moves the cursor one row at most every 0.2 s, up decrementing and
        // down incrementing. The scroll position snaps to the top below row 10 and to (100, 100)
        // above it, so long lists keep the cursor row near view; row 10 itself leaves scrollV as
        // it is.
        if (MainGame.Get.GameHasStarted && state == State.MENU && MainGame.Get.input.JoysticAttached && nextButtonChange > 0.2f)
        {
            if (Input.GetAxis("Vertical") > 0.1f)
            {
                nextButtonChange = 0;
                selectedMainbutton--;
                Debug.Log(selectedMainbutton);
                if (Get.selectedMainbutton < 10)
                {
                    Get.scrollV = new Vector2(0, 0);
                }
            }
            if (Input.GetAxis("Vertical") < -0.1f)
            {
                nextButtonChange = 0;
                selectedMainbutton++;
                Debug.Log(selectedMainbutton);
                if (Get.selectedMainbutton > 10)
                {
                    Get.scrollV = new Vector2(100, 100);
                }
            }
        }

        // Escape is ignored during the splash movie and while a cutscene runs.
        if (MainGame.Get && state != State.SPLASH)
        {
            if (!MainGame.Get.CutsceneRunning && MainGame.Get.CheckMenuEscape())
            {
                // In the in-game menu escape resumes play. StopAllCoroutines first cancels any
                // running fades, so the new StateChange and MenuChange are the only ones touching
                // alpha, windowAlpha and the time scale.
                if (MainGame.Get.GameHasStarted && state == State.MENU)
                {
                    StopAllCoroutines();
                    if (Cursor.Get)
                    {
                        Cursor.Get.Hide();
                    }
                    StartCoroutine(StateChange(State.GAME, 1f));
                    StartCoroutine(MenuChange(MenuState.MAIN, 1f));
                }
                else if (state == State.GAME)
                {
                    // During play escape opens the in-game menu, shows the cursor and fades to
                    // MAIN.
                    StopAllCoroutines();
                    if (Cursor.Get)
                    {
                        Cursor.Get.Show();
                    }
                    StartCoroutine(StateChange(State.MENU, 1f));
                    StartCoroutine(MenuChange(MenuState.MAIN, 1f));
                }
            }
            //Ugly!!
            else if (state == State.LOADING && levelChanged && !MainGame.Get.saves.IsLoading)
            {
                // Runs once per level load: levelChanged is set by Start or OnLevelWasLoaded and
                // cleared here, and only after the save manager reports it has finished loading.
                levelChanged = false;
                StopAllCoroutines();
                if (Cursor.Get)
                {
                    Cursor.Get.Hide();
                }
                StartCoroutine(StateChange(State.GAME, 1f));
                StartCoroutine(MenuChange(MenuState.MAIN, 1f));
            }
        }
        //UI
        if (state == State.MENU && Input.GetMouseButtonDown(0))
        {
            // Any left mouse press while in the menu plays the click sound, whether or not it hit
            // a control.
            if (Audio.Get)
            {
                Audio.Get.HudSound(Audio.Get.HudSnd_MenuClick);
            }
        }
    }

    /// <summary>
    /// Slowly turns the main camera toward random orientations. A new target is picked at a random
    /// interval of up to 0.5 s, and each frame the rotation moves 0.01 × Time.deltaTime of the way
    /// there; at 60 fps that is about 0.00017 per frame, so the view only drifts.
    /// </summary>
    void LivingCam()
    {
        if (Camera.main)
        {
            if (Time.time > nextTime)
            {
                nextRot = UnityEngine.Random.rotation;
                nextTime = Time.time + UnityEngine.Random.Range(0f, 0.5f);
            }
            Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, nextRot, Time.deltaTime * 0.01f);
        }
    }

    /// <summary>
    /// Rebuilds SaveGames from the .sav files in the persistent data folder that belong to the
    /// selected profile. A name must split on '_' into exactly three parts, profile, save name and
    /// level: "Hero_mysave_Town.sav" gives Name "mysave" and Level "Town". Any extra underscore in
    /// a part yields more parts, so that file is logged and skipped.
    /// </summary>
    public void ListSaveFiles(bool save)
    {
        SaveGames.Clear();

        foreach (string path in Directory.GetFiles(Application.persistentDataPath))
        {
            if (Path.GetExtension(path) == ".sav")
            {
                string name = Path.GetFileNameWithoutExtension(path);
                string[] split = name.Split('_');
                if (split.Length != 3)
                {
                    Debug.LogWarning("Erroneous save file found: " + name);
                }
                else
                {
                    // Files of other profiles are skipped without a log; the comparison is exact
                    // and case-sensitive.
                    if (!split[0].Equals(MainGame.Get.SelectedProfile.name))
                    {
                        continue;
                    }
                    SaveGames.Add(new SaveInfo(split[1], split[2], File.GetLastWriteTime(path)));
                }
            }
        }

        // For the save window the reserved names are removed so their files can't be chosen as
        // targets.
        if (save)
        {
            SaveGames.RemoveAll(o => o.Name.Equals("quicksave"));
            SaveGames.RemoveAll(o => o.Name.Equals("autosave"));
            SaveGames.RemoveAll(o => o.Name.Equals("start"));
        }
        // Newest file first, by last write time.
        List<SaveInfo> SortedList = SaveGames.OrderByDescending(o => o.SaveTime.Ticks).ToList();
        SaveGames = SortedList;
    }

    /// <summary>
    /// Unity calls this for several events per frame (layout, repaint, input), so each window
    /// function below runs more than once per frame and any state change inside them can happen on
    /// any of those passes.
    /// </summary>
    void OnGUI()
    {
        // Nothing can be drawn until MainGame and HUD exist, since the skin and textures come from
        // them.
        if (!MainGame.Get || !HUD.Get)
        {
            return;
        }
        GUI.skin = MainGame.Get.MenuSkin;
        // alpha tints everything drawn afterwards; the cases below override it where they need
        // full opacity.
        GUI.color = new Color(1, 1, 1, alpha);
        switch (state)
        {
            // The loading screen is drawn fully opaque whatever alpha is.
            case State.LOADING:
                GUI.color = new Color(1, 1, 1, 1f);
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
                GUIStyle style = new GUIStyle();
                style.normal.textColor = Color.white;
                style.alignment = TextAnchor.MiddleCenter;
                GUI.Label(new Rect(Screen.width / 2 - 50, Screen.height / 2 - 25, 100, 25), "LOADING..", style);
                GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 2, 200, 200), Tips[randtip], style);
                float progress = 0;
                // Without a running load, as during NewGame's one-second pause, the bar stays
                // empty.
                if (asyncoperation != null)
                {
                    progress = asyncoperation.progress;
                }
                GUI.DrawTexture(new Rect(Screen.width / 2 - 128, Screen.height / 2 - 128, 256, 256), HUD.Get.Pentagram);
                // Multiplying the colour by 0.25 scales alpha too, so the bar's track is a dim,
                // see-through red.
                GUI.color = new Color(1, 0, 0, 1) * 0.25f;
                GUI.DrawTexture(new Rect(Screen.width / 2 - 150, Screen.height / 2 + 50, 300, 15), HUD.Get.White);
                GUI.color = new Color(1, 0, 0, 1);
                // Filled width is 300 × progress: at progress 0.5 the bar is 150 px wide.
                GUI.DrawTexture(new Rect(Screen.width / 2 - 150, Screen.height / 2 + 50, 300 * progress, 15), HUD.Get.White);
                GUI.color = Color.white;
                break;

            case State.SPLASH:
                // The movie windows share id 100 with the sub-windows and cover the whole screen;
                // their window functions start the movies.
                GUI.Window(100, new Rect(0, 0, Screen.width, Screen.height), SplashVideo, string.Empty);
                break;

            case State.INTRO:
                GUI.Window(100, new Rect(0, 0, Screen.width, Screen.height), IntroVideo, string.Empty);
                break;

            case State.MENU:
                Rect rect = new Rect(0, 0, Screen.width, Screen.height);
                // In a started game the main window fills the screen; before that it gets a
                // zero-size rect and MainWindow returns at once, so only the sub-windows appear.
                if (MainGame.Get.GameHasStarted)
                {
                    GUILayout.Window(888, new Rect(0, 0, Screen.width, Screen.height), MainWindow, string.Empty);
                }
                else
                {
                    GUILayout.Window(888, new Rect(0, 0, 0, 0), MainWindow, string.Empty);
                }
                // Shared rect for the sub-windows, 500 × 450, right of centre and 300 px above the
                // middle.
                rect = new Rect(Screen.width / 2 - 65, Screen.height / 2 - 300, 500, 450);

                switch (menustate)
                {
                    case MenuState.PROFILE:
                        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
                        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
                        GUI.color = Color.white;
                        GUILayout.Window(100, rect, ProfileWindow, string.Empty);
                        break;

                    case MenuState.MAIN:
                        // Called on every GUI pass while the pre-game main menu shows.
                        if (MusicManager.Get && !MainGame.Get.GameHasStarted)
                        {
                            MusicManager.Get.ChangeSong("b1s_TheBatsAreOut", false);
                        }
                        // Keeps the gamepad cursor within MenuState values 2 to 11 (NEWGAME to
                        // QUIT), since MainWindow turns the cursor straight into a MenuState.
                        if (selectedMainbutton >= 12)
                        {
                            selectedMainbutton = 11;
                        }
                        if (selectedMainbutton < 2)
                        {
                            selectedMainbutton = 2;
                        }
                        break;

                    case MenuState.NEWGAME:
                        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
                        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
                        GUI.color = Color.white;
                        GUILayout.Window(100, rect, NewGameWindow, string.Empty);
                        break;

                    case MenuState.LOAD:
                        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
                        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
                        GUI.color = Color.white;
                        GUI.Window(100, rect, LoadGame, string.Empty);
                        break;

                    case MenuState.SAVE:
                        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
                        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
                        GUI.color = Color.white;
                        GUI.Window(100, rect, SaveGame, string.Empty);
                        break;

                    case MenuState.CONTINUE:
                        // gamealpha fades a black overlay by frame time on each pass.
                        if (gamealpha > 0)
                        {
                            GUI.color = new Color(1, 1, 1, gamealpha);
                            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
                            GUI.color = Color.white;
                            gamealpha -= Time.deltaTime;
                        }

                        // In a started game CONTINUE resumes play. StateChange assigns state =
                        // GAME before its first yield, so this branch isn't reached again on the
                        // next pass.
                        if (MainGame.Get.GameHasStarted)
                        {
                            Cursor.Get.Hide();
                            StartCoroutine(StateChange(State.GAME, 1f));
                            StartCoroutine(MenuChange(MenuState.MAIN, 1f));
                        }
                        else
                        {
                            GUI.Window(100, rect, ContinueWindow, string.Empty);
                        }
                        break;

                    case MenuState.OPTIONS:
                        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
                        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
                        GUI.color = Color.white;
                        GUILayout.Window(100, rect, OptionsWindow, string.Empty);
                        break;

                    case MenuState.DEBUG:
                        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
                        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
                        GUI.color = Color.white;
                        GUILayout.Window(100, rect, DebugWindow, string.Empty);
                        break;

                    case MenuState.PROFILES:
                        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
                        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
                        GUI.color = Color.white;
                        GUILayout.Window(100, rect, ProfileWindow, string.Empty);
                        break;

                    case MenuState.CREDITS:
                        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
                        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
                        GUI.color = Color.white;
                        GUILayout.Window(100, rect, CreditsWindow, string.Empty);
                        break;

                    case MenuState.QUIT:
                        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
                        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
                        GUI.color = Color.white;
                        GUILayout.Window(100, rect, QuitWindow, string.Empty);
                        break;

                    case MenuState.STATS:
                        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
                        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
                        GUI.color = Color.white;
                        // The stats window is 50 px taller than the other sub-windows.
                        rect.height = 500;
                        GUILayout.Window(100, rect, StatsWindow, string.Empty);
                        break;

                    case MenuState.CONFIRM:
                        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
                        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
                        GUI.color = Color.white;
                        GUILayout.Window(100, rect, ConfirmWindow, string.Empty);
                        break;
                }
                GUIStyle build = new GUIStyle();
                build.fontSize = 8;
                build.normal.textColor = Color.white;
                GUI.Label(new Rect(Screen.width - 150, Screen.height - 20, 150, 20), "Build Version: " + MainGame.Get.VersionNumber, build);
                GUILayout.Label("Level:" + Application.loadedLevelName, build);
                break;

            case State.GAME:

                break;
        }
        // Window 100, used by the movie windows and the sub-windows, is raised last so it stays
        // above the full-screen main window 888.
        GUI.BringWindowToFront(101);
        GUI.BringWindowToFront(100);
    }
    /// <summary>
    /// Public entry to change the top-level state with a one-second fade.
    /// </summary>
    public void SetState(State state)
    {
        StartCoroutine(StateChange(state, 1f));
    }

    private void QuitWindow(int WindowID)
    {
        GUILayout.Space(250);
        WindowTopSpacing();
        GUILayout.Label("Quitting already?");
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("YES", GUILayout.Width(100)))
        {
            Application.Quit();
        }
        if (GUILayout.Button("NO", GUILayout.Width(100)))
        {
            // NO fades back to the main window.
            StartCoroutine(MenuChange(MenuState.MAIN, 1f));
        }
        GUILayout.EndHorizontal();
        WindowBotSpacing();
    }

    private void CreditsWindow(int WindowID)
    {
        GUILayout.Space(125);
        GUILayout.Label("CREDITS");
        GUILayout.Space(10);
        WindowTopSpacing();
        scrollV = GUILayout.BeginScrollView(scrollV, GUILayout.Height(350), GUILayout.MaxWidth(400));
        List<Credits.Credit> StudioCredits = new List<Credits.Credit>();
        List<Credits.Credit> ThanksCredits = new List<Credits.Credit>();
        List<Credits.Credit> SpecialCredits = new List<Credits.Credit>();
        // The credit list is sorted into three groups on each draw, by exact category string;
        // credits with any other category are not shown.
        foreach (Credits.Credit credit in Credits.Get.creditList)
        {
            if (credit.category == "BelroRex")
            {
                StudioCredits.Add(credit);
            }
            else if (credit.category == "Special Thanks")
            {
                SpecialCredits.Add(credit);
            }
            else if (credit.category == "Thanks")
            {
                ThanksCredits.Add(credit);
            }
        }
        // Studio credits are grouped by runs of equal names: each name is printed once in white
        // above its dimmed role lines. Entries (A, Code), (A, Art), (B, Sound) show as A, Code,
        // Art, B, Sound; equal names that aren't next to each other get a second heading.
        string lastName = string.Empty;

        //Studio credits
        foreach (Credits.Credit credit in StudioCredits)
        {
            if (credit.name != lastName)
            {
                GUI.color = Color.white;
                GUILayout.Label(credit.name);
                lastName = credit.name;
            }
            GUI.color = Color.white * 0.5f;
            GUILayout.BeginHorizontal();
            GUILayout.Label(credit.credit);
            GUILayout.EndHorizontal();
        }

        GUI.color = Color.white;
        GUILayout.Label("Special Thanks");
        GUI.color = Color.white * 0.5f;
        foreach (Credits.Credit credit in SpecialCredits)
        {
            GUILayout.Label(credit.name);
        }
        GUI.color = Color.white;
        GUILayout.Label("Thanks");
        GUI.color = Color.white * 0.5f;
        foreach (Credits.Credit credit in ThanksCredits)
        {
            GUILayout.Label(credit.name);
        }

        GUI.color = Color.white;

        GUILayout.Label("For full list of freedomain sounds check the manual.");

        GUILayout.EndScrollView();
        Back();
        WindowBotSpacing();
    }

    /// <summary>
    /// Window for CONTINUE before a game has started, with only a label and the back button.
    /// </summary>
    private void ContinueWindow(int WindowID)
    {
        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
        WindowTopSpacing();
        GUILayout.Label("LOAD", GUILayout.Width(100));
        GUILayout.Space(10);
        Back();
        WindowBotSpacing();
    }

    /// <summary>
    /// Starts the prologue movie on the first GUI pass in INTRO. cutstarted stops it loading again
    /// on later passes, and if LoadMovie returns false the next pass tries again. ReadSubtitles
    /// builds its path from avplayer, which StartRoutine took from the same camera, after _filename
    /// is set here.
    /// </summary>
    void IntroVideo(int WindowID)
    {
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
        GUI.color = new Color(1, 1, 1, alpha);
        if (!cutstarted)
        {
            AVProWindowsMediaMovie player = Camera.main.transform.GetComponent<AVProWindowsMediaMovie>();
            player._filename = "Prologue.wmv.bin";
            ReadSubtitles();
            if (player.LoadMovie(true))
            {
                cutstarted = true;
            }
        }
    }

    /// <summary>
    /// Same as IntroVideo for the splash movie, without subtitles. StartRoutine clears cutstarted
    /// before INTRO so the prologue can load afterwards.
    /// </summary>
    void SplashVideo(int WindowID)
    {
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
        GUI.color = new Color(1, 1, 1, alpha);
        if (!cutstarted)
        {
            AVProWindowsMediaMovie player = Camera.main.transform.GetComponent<AVProWindowsMediaMovie>();
            player._filename = "Logo_BelroRex.wmv.bin";
            if (player.LoadMovie(true))
            {
                cutstarted = true;
            }
        }
    }

    void SplashWindow(int WindowID)
    {
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
        GUI.color = new Color(1, 1, 1, alpha);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.BelroRexLogo, ScaleMode.ScaleAndCrop);
    }

    /// <summary>
    /// Called by Unity after each scene load. A scene whose name lacks "Menu" starts the loading
    /// hand-off: state LOADING at full alpha with levelChanged set, which Update turns into a fade
    /// to GAME. Scenes with build index above 1 also switch on every HUD element and throwing, and
    /// enable the skills whose names contain fuelfire or mindcontrol, matched case-insensitively.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (!Application.loadedLevelName.Contains("Menu"))
        {
            levelChanged = true;
            alpha = 1;
            state = State.LOADING;
            MainGame.Get.GameHasStarted = true;
            MusicManager.Get.StopAll();
            if (level > 1)
            {
                HUD.Get.Hidden = false;
                HUD.Get.cursorVisible = true;
                HUD.Get.healthbars = true;
                HUD.Get.skillbars = true;
                HUD.Get.manabar = true;
                HUD.Get.minimap = true;
                HUD.Get.itemcorn = true;
                Player.Get.ThrowingEnabled = true;
                foreach (Skill titem in SkillEditor.Get.skills)
                {
                    if (titem.name.ToLower().Contains("fuelfire") || titem.name.ToLower().Contains("mindcontrol"))
                    {
                        titem.disabled = false;
                    }
                }
            }
        }
        else
        {
            //If entering menu level
            MainGame.Get.GameHasStarted = false;
            // Entering the menu scene fades to the menu and opens the profile picker with
            // half-second fades.
            StartCoroutine(StateChange(State.MENU, 0.5f));
            StartCoroutine(MenuChange(MenuState.PROFILE, 0.5f));
        }
    }

    /// <summary>
    /// One button per Difficulty value; a click stores the difficulty and starts NewGame.
    /// </summary>
    private void NewGameWindow(int WindowID)
    {
        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        //Apply Options
        int diadjust = Enum.GetValues(typeof(MainGame.Difficulty)).Length;
        // Values come from casting 0 to count − 1, so this relies on Difficulty running from 0
        // without gaps.
        for (int i = 0; i < diadjust; i++)
        {
            MainGame.Difficulty diff = (MainGame.Difficulty)i;
            if (GUILayout.Button(diff.ToString(), GUILayout.Width(100)))
            {
                Audio.Get.HudSound(Audio.Get.HudSnd_MenuClick);
                MainGame.Get.selectedDifficulty = diff;
                StartCoroutine(NewGame());
            }
        }
        GUILayout.Space(10);
        Back();
        GUILayout.Space(100);
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Draws the decline button shared by most windows and carries out its action, also fired by
    /// gamepad button 1 at most every 0.2 s while no input window is open. One press undoes the
    /// innermost open thing: an unsaved save name first, then an open input window, and otherwise
    /// it restores the options snapshot and fades to MAIN.
    /// </summary>
    public void Back()
    {
        bool js = false;
        if (MainGame.Get.input.JoysticAttached && nextButtonChange > 0.2f && !MainGame.Get.input.openWindow && Input.GetKey(KeyCode.JoystickButton1))
        {
            js = true;
            nextButtonChange = 0;
        }
        if (GUILayout.Button(HUD.Get.Decline, GUILayout.Height(20), GUILayout.Width(20)) || js)
        {
            //If we are in save game and not done
            if (savingGame)
            {
                savingGame = false;
                saveName = string.Empty;
            }
            else if (MainGame.Get.input.openWindow)
            {
                MainGame.Get.input.openWindow = false;
            }
            else
            {
                if (is_tmpOptions)
                {
                    Debug.Log("Removed options");
                    // Writes the snapshot taken by OptionsWindow back into the profile, dropping
                    // slider edits that Accept did not apply.
                    MainGame.Get.SelectedProfile.options.SetValues(tmpOptions);
                    is_tmpOptions = false;
                }

                // fadeState is the target of the newest MenuChange, so a press while a fade to
                // MAIN is under way doesn't start another one.
                if (fadeState != MenuState.MAIN)
                {
                    StartCoroutine(MenuChange(MenuState.MAIN, 1f));
                }
            }
        }
    }

    /// <summary>
    /// In-game pause menu: the logo, the profile name and a button for each MenuState from NEWGAME
    /// on. Before a game has started it draws nothing.
    /// </summary>
    void MainWindow(int WindowID)
    {
        if (!MainGame.Get.GameHasStarted)
        {
            return;
        }
        GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
        GUI.color = new Color(1, 1, 1, mainwindowAlpha);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        // A copy, so the size and colour changes below don't alter the shared default style.
        GUIStyle style = MainGame.Get.DefaultStyle == null ? new GUIStyle() : new GUIStyle(MainGame.Get.DefaultStyle);
        style.alignment = TextAnchor.MiddleRight;
        style.fontSize = 40;
        style.normal.textColor = Color.red;

        GUILayout.Box(HUD.Get.LuciusLogo, style, GUILayout.Height(75), GUILayout.Width(250));
        style.fontSize = 10;
        GUILayout.Label("THE PROPHECY", style, GUILayout.Width(250));
        GUILayout.Label(MainGame.Get.SelectedProfile.name, style, GUILayout.Width(250));
        GUILayout.Space(5);
        // Gamepad button 0 opens the window whose MenuState value equals the cursor, at most every
        // 0.1 s.
        if (nextButtonChange > 0.1f && MainGame.Get && menustate == MenuState.MAIN && Input.GetKey(KeyCode.JoystickButton0))
        {
            nextButtonChange = 0;
            StartCoroutine(MenuChange((MenuState)selectedMainbutton, 1f));
        }
        int stateadjust = Enum.GetValues(typeof(MenuState)).Length;
        // Starts at 2 because PROFILE and MAIN have no button of their own.
        for (int i = 2; i < stateadjust; i++)
        {
            MenuState state = (MenuState)i;
            switch (state)
            {
                case MenuState.NEWGAME:
                    if (!MainGame.Get.GameHasStarted)
                    {
                        if (GUILayout.Button(state.ToString(), GUILayout.Width(250)))
                        {
                            StartCoroutine(MenuChange(state, 1f));
                        }
                    }
                    else
                    {
                        // The early return means GameHasStarted is always true at this point, so
                        // NEWGAME never gets a button here and a cursor resting on it moves down
                        // one row.
                        if (menustate == MenuState.MAIN && selectedMainbutton == i) { selectedMainbutton++; }
                    }
                    break;

                case MenuState.OPTIONS:
                    if (GUILayout.Button(state.ToString(), GUILayout.Width(250)))
                    {
                        Debug.Log("Options Opened");
                        MainGame.Get.SelectedProfile.options.GetCurrentResolution();
                        StartCoroutine(MenuChange(state, 1f));
                    }
                    break;

                case MenuState.DEBUG:
                    // The debug entry is offered only in debug builds, in the editor, or when
                    // MainGame's DebugBuild flag is set. A cursor on its row is moved back one, so
                    // the gamepad never selects it.
                    if (Debug.isDebugBuild || Application.isEditor || MainGame.Get.DebugBuild)
                    {
                        if (state == MenuState.DEBUG)
                        {
                            if (GUILayout.Button(state.ToString(), GUILayout.Width(250)))
                            {
                                StartCoroutine(MenuChange(state, 1f));
                            }
                        }
                    }
                    if (menustate == MenuState.MAIN && selectedMainbutton == i) { selectedMainbutton--; }
                    break;

                // CONFIRM has no button; continue also skips the highlight for its row.
                case MenuState.CONFIRM: continue;
                default:
                    if (GUILayout.Button(state.ToString(), GUILayout.Width(250)))
                    {
                        StartCoroutine(MenuChange(state, 1f));
                    }
                    break;
            }
            // Gamepad highlight: a see-through dark box drawn over the control just laid out for
            // the cursor row.
            if (menustate == MenuState.MAIN && MainGame.Get.input.JoysticAttached && selectedMainbutton == i)
            {
                GUI.color = Color.white * 0.25f;
                style.normal.background = HUD.Get.Black;
                GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
                GUI.color = Color.white;
                style.normal.background = null;
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.Space(5);

        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Space(40);
        GUILayout.Box(HUD.Get.Breakline, GUILayout.Height(300));
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Space(400);
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Load window: the profile's saves as toggles, with accept loading the selected one. The load
    /// key is the save name and level joined by '_'.
    /// </summary>
    void LoadGame(int id)
    {
        // A gamepad load requested on the previous pass is carried out here, before anything is
        // drawn.
        if (load)
        {
            load = false;
            MainGame.Get.saves.LoadGame(SaveGames[saveSelection].Name + "_" + SaveGames[saveSelection].Level);
        }
        // Cursor clamped to 0 … SaveGames.Count. Rows are counted from 1, so cursor 1 marks the
        // first save and cursor 0 marks none; with three saves the cursor runs 0 to 3.
        if (selectedMainbutton >= SaveGames.Count) { selectedMainbutton = SaveGames.Count; }
        if (selectedMainbutton <= 0) { selectedMainbutton = 0; }
        WindowTopSpacing();
        GUILayout.Space(150);
        GUILayout.Label("Load Game");

        // Toggle style whose on state reuses the pressed and hover backgrounds, so the selected
        // row looks held down.
        GUIStyle style = new GUIStyle(GUI.skin.GetStyle("Button"));
        style.fontSize = 16;
        style.onNormal.background = style.active.background;
        style.onNormal.textColor = Color.black;
        style.onHover.background = style.hover.background;
        style.onHover.textColor = Color.black;

        scrollV = GUILayout.BeginScrollView(scrollV, GUILayout.MaxHeight(300), GUILayout.MaxWidth(450));
        int cn = 0;
        foreach (SaveInfo save in SaveGames)
        {
            cn++;
            // Each row shows name, level and save time such as "05 Mar 14:30"; the toggle is on
            // for the row at saveSelection.
            if (GUILayout.Toggle((saveSelection == SaveGames.IndexOf(save)), save.Name + " ... " + save.Level + " ... " + save.SaveTime.ToString("dd MMM HH:mm"), style, GUILayout.Width(420)))
            {
                saveSelection = SaveGames.IndexOf(save);
            }
            if (Get.menustate == MenuState.LOAD && MainGame.Get.input.JoysticAttached && Get.selectedMainbutton == cn)
            {
                GUI.color = Color.red * 0.75f;
                style.normal.background = HUD.Get.Black;
                GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
                GUI.color = Color.white;
                style.normal.background = null;
                // The first confirm press on the marked row selects it; a second press at least
                // 0.25 s later, on the now selected row, sets load.
                if (nextButtonChange > 0.25f && Input.GetKey(KeyCode.JoystickButton0))
                {
                    if (saveSelection == SaveGames.IndexOf(save))
                    {
                        load = true;
                        nextButtonChange = 0;
                    }
                    else
                    {
                        saveSelection = SaveGames.IndexOf(save);
                        nextButtonChange = 0;
                    }
                }
            }
        }
        GUILayout.EndScrollView();
        GUILayout.Space(20);
        GUILayout.BeginHorizontal();
        GUILayout.Space(100);
        Back();
        GUILayout.Space(200);
        // Loads on the accept button, or on a Repaint pass while load is still set, and only with
        // a valid selection.
        if ((GUILayout.Button(HUD.Get.Accept, GUILayout.Width(20), GUILayout.Height(20)) || (load && Event.current.type == EventType.Repaint)) && saveSelection >= 0 && saveSelection < SaveGames.Count)
        {
            MainGame.Get.saves.LoadGame(SaveGames[saveSelection].Name + "_" + SaveGames[saveSelection].Level);
        }

        GUILayout.EndHorizontal();
        WindowBotSpacing();
    }

    /// <summary>
    /// Save window with two modes switched by savingGame: a list of existing saves plus "New Save",
    /// and a name field with back and accept buttons. Only shown in a started game.
    /// </summary>
    void SaveGame(int id)
    {
        if (!MainGame.Get.GameHasStarted)
        {
            return;
        }
        WindowTopSpacing();
        GUILayout.Space(150);
        GUILayout.Label("Save Game");

        GUIStyle style = new GUIStyle(GUI.skin.GetStyle("Button"));
        style.fontSize = 16;
        int cn = 0;
        if (!savingGame)
        {
            scrollV = GUILayout.BeginScrollView(scrollV, GUILayout.MaxHeight(300), GUILayout.MaxWidth(450));
            foreach (SaveInfo save in SaveGames)
            {
                if (GUILayout.Button(save.Name + " ... " + save.Level + " ... " + save.SaveTime.ToString("dd MMM HH:mm"), style, GUILayout.Width(420)))
                {
                    // Choosing a row overwrites that slot: saveindex keeps its position and its
                    // name fills the field.
                    saveindex = cn;

                    //Not editing save, only setting savename
                    saveName = save.Name;
                    savingGame = true;
                }
                cn++;
            }
            GUILayout.EndScrollView();
        }

        string errormessage = string.Empty;
        // Both modes offer two gamepad rows, 0 and 1.
        if (selectedMainbutton > 1) { selectedMainbutton = 1; }
        if (selectedMainbutton < 0) { selectedMainbutton = 0; }
        //If saving game 
        if (savingGame)
        {
            GUILayout.BeginHorizontal();
            // The name field takes at most 15 characters.
            saveName = GUILayout.TextField(saveName, 15, GUILayout.Width(350));
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            Back();
            if (MainGame.Get.input.JoysticAttached && Get.selectedMainbutton == 0)
            {
                GUI.color = Color.red * 0.75f;
                style.normal.background = HUD.Get.White;
                GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
                GUI.color = Color.white;
                style.normal.background = null;
                if (nextButtonChange > 0.25f && Input.GetKey(KeyCode.JoystickButton0))
                {
                    nextButtonChange = 0;
                    StartCoroutine(MenuChange(MenuState.MAIN, 0.5f));
                }
            }

            //Handling illegal filenames
            if (GUI.enabled)
            {
                // A blank name disables the controls drawn after it, accept included.
                if (saveName.Length < 1)
                {
                    GUI.enabled = false;
                }
                // A name already used by another row blocks saving; keeping the name of the row
                // being overwritten is allowed, since its index matches saveindex.
                bool exists = SaveGames.Exists(o => o.Name == saveName);
                if (exists)
                {
                    int index = SaveGames.FindIndex(o => o.Name == saveName);
                    if (index != saveindex)
                    {
                        errormessage = "Save name already exists.";
                        GUI.enabled = false;
                    }
                }
            }
            // Reserved names are blocked in any letter case, so "AutoSave" fails too.
            foreach (string name in occupiedNames)
            {
                if (name == saveName.ToLower())
                {
                    errormessage = "No.";
                    GUI.enabled = false;
                    break;
                }
            }

            GUILayout.FlexibleSpace();
            // Saves on the accept button, on Return while the controls are enabled, or on the
            // gamepad flag during a non-Repaint pass.
            if (GUILayout.Button(HUD.Get.Accept, GUILayout.Width(20), GUILayout.Height(20)) || (Event.current.keyCode == KeyCode.Return && GUI.enabled && Event.current.type != EventType.Layout) || (save && Event.current.type != EventType.Repaint))
            {
                //To remove any _ created
                saveName = saveName.Replace("_", " ");

                // Underscores become spaces so the file name still splits into three parts:
                // "my_run" becomes "my run". The checks above ran on the name before this step.
                save = false;
                string levelName = MainGame.Get.saves.ParsedLevelName(null);
                // Renaming an existing slot first deletes its old file, named by profile, old name
                // and level, so the old save doesn't stay beside the new one.
                if (saveindex < SaveGames.Count)
                {
                    if (SaveGames[saveindex].Name != saveName)
                    {
                        MainGame.Get.saves.DeleteSave(MainGame.Get.SelectedProfile.name + "_" + SaveGames[saveindex].Name + "_" + SaveGames[saveindex].Level);
                    }
                }
                SaveInfo info = new SaveInfo(saveName, levelName, DateTime.Now);

                //Add save file info
                if (SaveGames.Count <= saveindex)
                {
                    // A new slot has saveindex equal to Count, so it is appended and
                    // SaveGames[saveindex] then exists: with two saves, New Save uses index 2 and
                    // the list grows to three.
                    SaveGames.Add(new SaveInfo(saveName, levelName, DateTime.Now));
                }
                else
                {
                    SaveGames[saveindex] = info;
                }

                Debug.Log("Saving game.");

                // Writes the save under the stored name; the level part comes from the save
                // manager.
                MainGame.Get.saves.SaveGame(SaveManager.SaveType.SAVE, SaveGames[saveindex].Name, null);
                savingGame = false;
            }
            // Gamepad row 1 is accept; it only arms the save flag while the controls are enabled,
            // so the name checks still apply.
            if (MainGame.Get.input.JoysticAttached && Get.selectedMainbutton == 1 && GUI.enabled)
            {
                GUI.color = Color.red * 0.75f;
                style.normal.background = HUD.Get.White;
                GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
                GUI.color = Color.white;
                style.normal.background = null;
                if (nextButtonChange > 0.25f && Input.GetKey(KeyCode.JoystickButton0))
                {
                    save = true;
                    nextButtonChange = 0;
                }
            }
            GUILayout.Space(60);
            // Restores GUI.enabled for everything drawn after the buttons, since the checks above
            // may have turned it off.
            GUI.enabled = true;
            GUILayout.EndHorizontal();
            GUI.color = Color.red;
            GUILayout.Label(errormessage);
            GUI.color = Color.white;
            if (selectedMainbutton < 0)
            {
                selectedMainbutton = 0;
            }
            else if (selectedMainbutton > 1)
            {
                selectedMainbutton = 1;
            }
        }
        if (!savingGame)
        {
            if (GUILayout.Button("New Save", style, GUILayout.Width(450)) && Event.current.type != EventType.Layout)
            {
                // A new slot: index past the end and an empty name.
                saveindex = SaveGames.Count;
                savingGame = true;
                saveName = string.Empty;
            }

            if (Get.menustate == MenuState.SAVE && MainGame.Get.input.JoysticAttached && Get.selectedMainbutton == 0)
            {
                GUI.color = Color.red * 0.75f;
                style.normal.background = HUD.Get.White;
                GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
                GUI.color = Color.white;
                style.normal.background = null;
                if (nextButtonChange > 0.25f && Input.GetKey(KeyCode.JoystickButton0) && Event.current.type == EventType.Repaint)
                {
                    // The gamepad version pre-fills a name from the clock, "Save_" plus day,
                    // minutes and seconds, such as "Save_05:42:17"; accepting turns its underscore
                    // into a space.
                    saveName = "Save_" + DateTime.Now.ToString("dd:mm:ss");
                    saveindex = SaveGames.Count;
                    savingGame = true;
                    nextButtonChange = 0;
                }
            }
            Back();
            // Gamepad row 1 in list mode leaves for the main window.
            if (MainGame.Get.input.JoysticAttached && Get.selectedMainbutton == 1)
            {
                GUI.color = Color.red * 0.75f;
                style.normal.background = HUD.Get.White;
                GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
                GUI.color = Color.white;
                style.normal.background = null;
                if (nextButtonChange > 0.25f && Input.GetKey(KeyCode.JoystickButton0))
                {
                    nextButtonChange = 0;
                    StartCoroutine(MenuChange(MenuState.MAIN, 0.5f));
                }
            }
        }
        GUILayout.Space(20);
        GUILayout.BeginHorizontal();
        GUILayout.Space(100);

        GUILayout.EndHorizontal();
        WindowBotSpacing();
    }

    /// <summary>
    /// Stats window with two tabs: counters from the selected profile's data, and achievements with
    /// progress bars. Only shown in a started game; each tab branch closes the scroll view they
    /// share.
    /// </summary>
    void StatsWindow(int id)
    {
        if (!MainGame.Get.GameHasStarted)
        {
            return;
        }
        WindowTopSpacing();
        GUILayout.Space(150);
        GUIStyle style = new GUIStyle(MainGame.Get.MenuSkin.GetStyle("Button"));
        style.fontSize = 11;
        style.normal.textColor = Color.white;
        style.alignment = TextAnchor.MiddleLeft;
        style.alignment = TextAnchor.MiddleCenter;
        GUILayout.Space(20);
        // SelectionTabs draws the tab row and returns the clicked index, or the old one.
        selectedTab = SelectionTabs(selectedTab, new string[] { "PROFILE", "ACHIEVEMENTS" }, style);
        scrollV = GUILayout.BeginScrollView(scrollV, GUILayout.MaxHeight(375), GUILayout.MaxWidth(400));

        if (selectedTab == 0)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Murder count:", GUILayout.Width(300));
            GUILayout.Label(MainGame.Get.SelectedProfile.data.totalDeaths.ToString());
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Times busted:", GUILayout.Width(300));
            GUILayout.Label(MainGame.Get.SelectedProfile.data.totalTimesBusted.ToString());
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Times Suspected:", GUILayout.Width(300));
            GUILayout.Label(MainGame.Get.SelectedProfile.data.totalTimesSuspected.ToString());
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Times Panicked:", GUILayout.Width(300));
            GUILayout.Label(MainGame.Get.SelectedProfile.data.totalTimesPaniced.ToString());
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Times Madness:", GUILayout.Width(300));
            GUILayout.Label(MainGame.Get.SelectedProfile.data.totalTimesMadness.ToString());
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Total Time:", GUILayout.Width(300));
            GUILayout.Label(LevelLogger.FormatTime(MainGame.Get.SelectedProfile.data.totalTimeInSeconds));
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Lifelines lost:", GUILayout.Width(300));
            GUILayout.Label(MainGame.Get.SelectedProfile.data.totalLifelinesUsed.ToString());
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Symbols turned:", GUILayout.Width(300));
            GUILayout.Label(MainGame.Get.SelectedProfile.data.totalSymbolsTurned.ToString());
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Items combined:", GUILayout.Width(300));
            GUILayout.Label(MainGame.Get.SelectedProfile.data.totalItemsCombined.ToString());
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Level ups:", GUILayout.Width(300));
            GUILayout.Label(MainGame.Get.SelectedProfile.data.totalLevelUps.ToString());
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Secrets found:", GUILayout.Width(300));
            GUILayout.Label(MainGame.Get.SelectedProfile.data.totalSecrets.ToString());
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Bonus kills:", GUILayout.Width(300));
            GUILayout.Label(MainGame.Get.SelectedProfile.data.totalBonusKills.ToString());
            GUILayout.EndHorizontal();
            GUILayout.EndScrollView();
        }
        else
        {
            float barVal;
            foreach (Achievement achievement in Achievements.Get.achievementlist)
            {
                if (achievement.statname != string.Empty)
                {
                    // For stat-backed achievements the bar works out to val × 100 / maxval: b is
                    // 10, so (b − (b − a)) × 10 is a × 10. With val 3 and maxval 12, a is 2.5 and
                    // the bar shows 25%.
                    achievement.val = Achievements.Get.GetStat(achievement.statname);
                    float a = achievement.val * 10f / achievement.maxval;
                    float b = achievement.maxval * 10f / achievement.maxval;

                    barVal = (b - (b - a)) * 10;
                }
                else
                {
                    // Without a stat, val is read as a fraction: 0.4 shows as 40%.
                    barVal = achievement.val * 100;
                }
                // Capped at 100, and only full bars are drawn at full brightness.
                if (barVal > 100)
                {
                    barVal = 100;

                }
                if (barVal < 100)
                {
                    GUI.color = Color.white * 0.5f;
                }
                else
                {
                    GUI.color = Color.white;
                }

                style.fontSize = 14;
                style.normal.textColor = Color.white;
                GUILayout.BeginHorizontal();
                GUILayout.Label(achievement.displayname, style, GUILayout.Width(250));
                GUILayout.Label(barVal.ToString("F0") + "%", style, GUILayout.Width(50));
                GUILayout.EndHorizontal();
                style.normal.background = HUD.Get.Black;
                GUILayout.BeginHorizontal(style, GUILayout.Width(300), GUILayout.Height(5));
                style.normal.background = HUD.Get.Red;
                // Bar width is barVal × 3, so 100% fills the 300 px track.
                GUILayout.Box(string.Empty, style, GUILayout.Width(barVal * 3), GUILayout.Height(5));
                GUILayout.EndHorizontal();
                style.fontSize = 10;
                style.normal.textColor = Color.gray;
                // Style fields changed in the loop are reset at its end so each achievement starts
                // from the same look.
                style.normal.background = null;
                GUILayout.Label(achievement.description, style);
                GUILayout.Space(5);
            }
            GUILayout.EndScrollView();
        }
        GUI.color = Color.white;

        GUILayout.BeginHorizontal();
        Back();
        GUILayout.EndHorizontal();
        WindowBotSpacing();
    }

    /// <summary>
    /// Asks for confirmation of the action in confEvent. Both buttons return to lastMenuState; only
    /// accept runs the action, and both clear it so it runs at most once.
    /// </summary>
    private void ConfirmWindow(int id)
    {
        WindowTopSpacing();
        GUILayout.Space(250);
        GUILayout.BeginHorizontal();
        GUILayout.Space(65);
        GUILayout.Label("ARE YOU SURE?");
        GUILayout.EndHorizontal();
        GUILayout.Space(30);
        GUILayout.BeginHorizontal();
        GUILayout.Space(50);
        if (GUILayout.Button(HUD.Get.Decline, GUILayout.Height(20), GUILayout.Width(20)))
        {
            confEvent = null;
            StartCoroutine(MenuChange(lastMenuState, 1f));
        }
        GUILayout.Space(100);
        if (GUILayout.Button(HUD.Get.Accept, GUILayout.Width(20), GUILayout.Height(20)))
        {
            if (confEvent != null)
            {
                confEvent.Invoke();
                confEvent = null;
            }
            StartCoroutine(MenuChange(lastMenuState, 1f));
        }
        GUILayout.EndHorizontal();
        WindowBotSpacing();
    }

    private void WindowTopSpacing()
    {
        // Opens a horizontal then a vertical group; every window that calls this must end with
        // WindowBotSpacing, or the GUILayout groups stay unbalanced.
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
    }


    private void WindowBotSpacing()
    {
        // Closes the groups WindowTopSpacing opened, with flexible space below and to the right so
        // the content keeps to the top left.
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    private void InputWindow(int WindowID)
    {
        GUILayout.Label("INPUT SETTINGS");

        scrollV = GUILayout.BeginScrollView(scrollV, GUILayout.MaxHeight(200), GUILayout.MaxWidth(450));
        MainGame.Get.input.InputSetup();
        GUILayout.EndScrollView();
        GUILayout.Space(20);
    }

    /// <summary>
    /// Draws a row of 100 px tab buttons. The selected tab borrows the hover background so it
    /// stands out, and the style's normal background is set to null again afterwards. Returns the
    /// clicked index, or the old one when nothing was clicked.
    /// </summary>
    private int SelectionTabs(int selected, string[] strings, GUIStyle style)
    {
        GUILayout.BeginHorizontal();
        for (int i = 0; i < strings.Length; i++)
        {
            if (selected == i)
            {
                style.normal.background = style.hover.background;
            }
            if (GUILayout.Button(strings[i], style, GUILayout.Width(100)))
            {
                selected = i;
            }
            if (selected == i)
            {
                style.normal.background = null;
            }
        }
        GUILayout.EndHorizontal();
        return selected;
    }

    /// <summary>
    /// Debug tools, reachable only where MainWindow offers the DEBUG entry.
    /// </summary>
    private void DebugWindow(int WindowID)
    {
        WindowTopSpacing();
        GUILayout.Space(250);
        GUIStyle style = new GUIStyle(MainGame.Get.MenuSkin.GetStyle("Button"));
        style.fontSize = 12;
        style.normal.textColor = Color.white;
        style.alignment = TextAnchor.MiddleLeft;
        GUILayout.Space(20);


        if (GUILayout.Button("Reload"))
        {
            // Loads scene 0 and sets the menu state directly, without the usual fades.
            Application.LoadLevel(0);
            MainGame.Get.GameHasStarted = false;
            Get.menustate = MenuState.MAIN;
            Get.state = State.MENU;
        }
        if (GUILayout.Button("Quit"))
        {
            Application.Quit();
        }
        if (GUILayout.Button("Add Skillpoints"))
        {
            SkillEditor.Get.SkillPoints += 1;
        }
        if (GUILayout.Button("Reset Skills"))
        {
            SkillEditor.Get.Reset();
            SkillEditor.Get.SkillPoints = 0;
            // Also removes the stored skill file.
            SkillEditor.Get.DeleteSkillFile();
        }
        if (GUILayout.Button("Add Debug Slicer"))
        {
            // Each camera helper is added once; later clicks do nothing while it is present.
            if (!Camera.main.gameObject.GetComponent<LuciusSlicer>())
            {
                Camera.main.gameObject.AddComponent<LuciusSlicer>();
                Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
            }
        }

        if (GUILayout.Button("Add Free Camera"))
        {
            if (!Camera.main.gameObject.GetComponent<FreeCamera>())
            {
                Camera.main.gameObject.AddComponent<FreeCamera>();
                Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
            }
        }

        if (GUILayout.Button("Finish Level"))
        {
            // Shows the mission end screen and returns to play.
            MissionLog.Get.ToggleEndScreen();
            StartCoroutine(StateChange(State.GAME, 1f));
            StartCoroutine(MenuChange(MenuState.MAIN, 1f));
        }

        if (GUILayout.Button("Clear Achievements"))
        {
            Achievements.Get.ClearAchievements();
        }

        WindowBotSpacing();
    }

    /// <summary>
    /// Shows at most one cue per frame, the next one, once the movie's displayed frame has reached
    /// its start frame: cues at frames 0 and 120 with the movie at frame 130 appear on two
    /// successive frames. Cues must be in ascending frame order, since a later cue waits behind an
    /// earlier one. Subtitles is only filled by ReadSubtitles, after avplayer has been set.
    /// </summary>
    void CheckSub()
    {
        if (Subtitles.Count > cursub)
        {
            if (avplayer.MovieInstance != null && avplayer.MovieInstance.DisplayFrame >= Subtitles[cursub].frame)
            {
                MainGame.Get.Subtitles(Subtitles[cursub++].text, 100f, false);
            }
        }
    }

    /// <summary>
    /// Reads cues from a file beside the movie whose name swaps ".wmv.bin" for ".subs":
    /// "Prologue.wmv.bin" becomes "Prologue.subs". Each line is frame|text; lines without '|' are
    /// skipped, text after a second '|' is dropped, and a frame that doesn't parse becomes 0. A
    /// missing or unreadable file is logged and leaves the list as it was.
    /// </summary>
    void ReadSubtitles()
    {
        subtitlefile = new FileInfo(avplayer._folder + "/" + avplayer._filename.Replace(".wmv.bin", ".subs"));
        if (subtitlefile != null)
        {
            // Restarts from the first cue.
            cursub = 0;
            try
            {
                using (TextReader reader = subtitlefile.OpenText())
                {
                    string content = reader.ReadToEnd();
                    // Splitting on '\n' leaves any '\r' of a Windows line ending on the cue text.
                    string[] lines = content.Split('\n');
                    foreach (string line in lines)
                    {

                        string[] subtitle = line.Split('|');
                        if (subtitle.Length > 1)
                        {
                            CutSubtitle cue = new CutSubtitle();
                            int.TryParse(subtitle[0], out cue.frame);
                            cue.text = subtitle[1];
                            Subtitles.Add(cue);
                        }
                    }
                }
            }
            catch
            {
                Debug.Log("Could not find subs file!");
            }
        }
        else
        {
            Debug.Log("Couldn not find subtitle file");
        }
    }

    /// <summary>
    /// Options window with four tabs. Sliders and toggles write straight into the selected
    /// profile's options, so edits are live; Accept applies and saves them, Back restores the
    /// snapshot taken here.
    /// </summary>
    private void OptionsWindow(int WindowID)
    {
        // The snapshot is taken only on the first pass after it was cleared, so later passes don't
        // overwrite it with edited values.
        if (!is_tmpOptions)
        {
            tmpOptions = new Options();
            tmpOptions.SetValues(MainGame.Get.SelectedProfile.options);
            is_tmpOptions = true;
            Debug.Log("Setting ooptions");
        }

        WindowTopSpacing();
        GUILayout.Space(150);
        GUIStyle style = new GUIStyle(MainGame.Get.MenuSkin.GetStyle("Button"));
        style.fontSize = 12;
        style.normal.textColor = Color.white;
        style.alignment = TextAnchor.MiddleLeft;
        GUILayout.Space(20);
        selectedTab = SelectionTabs(selectedTab, new string[] { "GRAPHICS", "SOUND", "CONTROLS", "MOUSE" }, style);

        GUILayout.Space(20);
        GUILayout.BeginVertical(GUILayout.Width(250), GUILayout.Height(250));
        // Added on each GUI pass as well as in Update, so inside this window the throttle counter
        // grows faster than real time.
        nextButtonChange += Time.unscaledDeltaTime;
        // The horizontal stick moves between the four tabs, clamped to 0–3, at most every 0.5 s
        // and only on non-Repaint passes.
        if (MainGame.Get.input.JoysticAttached && nextButtonChange > 0.5f && Event.current.type != EventType.Repaint)
        {
            if (Input.GetAxis("Horizontal") < -0.1f)
            {
                nextButtonChange = 0;
                if (selectedTab > 0)
                {
                    selectedTab--;
                }
                else
                {
                    selectedTab = 0;
                }
                Debug.Log(selectedTab);
            }
            if (Input.GetAxis("Horizontal") > 0.1f)
            {
                nextButtonChange = 0;
                if (selectedTab < 3)
                {
                    selectedTab++;
                }
                else
                {
                    selectedTab = 3;
                }
                Debug.Log(selectedTab);
            }
        }

        switch (selectedTab)
        {
            case 0:
                GraphicsOptions();
                break;
            case 1:
                // The sound tab has five gamepad rows, 0 to 4.
                if (selectedMainbutton >= 4)
                {
                    selectedMainbutton = 4;
                }
                if (selectedMainbutton < 0)
                {
                    selectedMainbutton = 0;
                }
                //Music
                GUILayout.BeginHorizontal(GUILayout.Width(250));
                GUILayout.Label("Music Volume", GUILayout.Width(100));
                // Stick X on a selected slider nudges it by axis × unscaledDeltaTime on each GUI
                // pass.
                MainGame.Get.SelectedProfile.options.a_musicvolume = GUILayout.HorizontalSlider(MainGame.Get.SelectedProfile.options.a_musicvolume, 0.0f, 1f, GUILayout.Width(200));
                if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 0)
                {
                    GUI.color = Color.red * 0.5f;
                    style.normal.background = HUD.Get.White;
                    GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
                    GUI.color = Color.white;
                    style.normal.background = null;
                    if (Input.GetAxis("JoyAxisX") != 0)
                    {
                        MainGame.Get.SelectedProfile.options.a_musicvolume += Input.GetAxis("JoyAxisX") * Time.unscaledDeltaTime;
                    }
                }
                GUILayout.EndHorizontal();

                //SFX
                GUILayout.BeginHorizontal();
                GUILayout.Label("Sfx Volume", GUILayout.Width(100));
                MainGame.Get.SelectedProfile.options.a_sfxvolume = GUILayout.HorizontalSlider(MainGame.Get.SelectedProfile.options.a_sfxvolume, 0.0f, 1f, GUILayout.Width(200));
                // When a control in this pass has changed, for example the SFX slider,
                // AudioListener.volume is set to the SFX value at once, so the whole listener
                // follows it.
                if (GUI.changed)
                {
                    AudioListener.volume = MainGame.Get.SelectedProfile.options.a_sfxvolume;
                }
                if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 1)
                {
                    GUI.color = Color.red * 0.5f;
                    style.normal.background = HUD.Get.White;
                    GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
                    GUI.color = Color.white;
                    style.normal.background = null;
                    if (Input.GetAxis("JoyAxisX") != 0)
                    {
                        MainGame.Get.SelectedProfile.options.a_sfxvolume += Input.GetAxis("JoyAxisX") * Time.unscaledDeltaTime;
                    }
                }
                GUILayout.EndHorizontal();

                //VOice
                GUILayout.BeginHorizontal();
                GUILayout.Label("Voice Volume", GUILayout.Width(100));
                MainGame.Get.SelectedProfile.options.a_voicevolume = GUILayout.HorizontalSlider(MainGame.Get.SelectedProfile.options.a_voicevolume, 0.0f, 1f, GUILayout.Width(200));
                if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 2)
                {
                    GUI.color = Color.red * 0.5f;
                    style.normal.background = HUD.Get.White;
                    GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
                    GUI.color = Color.white;
                    style.normal.background = null;
                    if (Input.GetAxis("JoyAxisX") != 0)
                    {
                        MainGame.Get.SelectedProfile.options.a_voicevolume += Input.GetAxis("JoyAxisX") * Time.unscaledDeltaTime;
                    }
                }
                GUILayout.EndHorizontal();

                //Video volume
                GUILayout.BeginHorizontal();
                GUILayout.Label("Video Volume", GUILayout.Width(100));
                MainGame.Get.SelectedProfile.options.a_videovolume = GUILayout.HorizontalSlider(MainGame.Get.SelectedProfile.options.a_videovolume, 0.0f, 1f, GUILayout.Width(200));
                GUILayout.EndHorizontal();
                if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 3)
                {
                    GUI.color = Color.red * 0.5f;
                    style.normal.background = HUD.Get.White;
                    GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
                    GUI.color = Color.white;
                    style.normal.background = null;
                    if (Input.GetAxis("JoyAxisX") != 0)
                    {
                        MainGame.Get.SelectedProfile.options.a_videovolume += Input.GetAxis("JoyAxisX") * Time.unscaledDeltaTime;
                    }
                }

                //Subtitles
                GUILayout.BeginHorizontal();
                GUILayout.Label("Subtitles", GUILayout.Width(100));
                MainGame.Get.SelectedProfile.options.a_subtitles = GUILayout.Toggle(MainGame.Get.SelectedProfile.options.a_subtitles, string.Empty, GUILayout.Width(15));
                if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 4)
                {
                    GUI.color = Color.red * 0.5f;
                    style.normal.background = HUD.Get.White;
                    GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
                    GUI.color = Color.white;
                    style.normal.background = null;
                    if (Input.GetAxis("JoyAxisX") != 0)
                    {
                        MainGame.Get.SelectedProfile.options.a_subtitles = !MainGame.Get.SelectedProfile.options.a_subtitles;
                    }
                }
                GUILayout.EndHorizontal();

                break;
            case 2:
                GUILayout.BeginHorizontal();
                scrollV = GUILayout.BeginScrollView(scrollV, GUILayout.Height(300), GUILayout.Width(360));
                // Key bindings are drawn by the input component inside a scroll view.
                MainGame.Get.input.InputSetup();

                GUILayout.EndScrollView();
                GUILayout.EndHorizontal();
                break;
            case 3:
                // The mouse tab has two gamepad rows.
                if (selectedMainbutton >= 1)
                {
                    selectedMainbutton = 1;
                }
                if (selectedMainbutton < 0) { selectedMainbutton = 0; }
                GUILayout.BeginHorizontal(GUILayout.Width(250), GUILayout.Height(20));
                GUILayout.Label("Sensetivity", GUILayout.Width(100));
                // Sensitivity ranges from 0.1 to 2.0.
                MainGame.Get.SelectedProfile.options.m_sensetivity = GUILayout.HorizontalSlider(MainGame.Get.SelectedProfile.options.m_sensetivity, 0.1f, 2.0f, GUILayout.Width(200));
                if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 0)
                {

                    GUI.color = Color.red * 0.5f;
                    style.normal.background = HUD.Get.White;
                    GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
                    GUI.color = Color.white;
                    style.normal.background = null;
                    if (Input.GetAxis("JoyAxisX") != 0)
                    {
                        MainGame.Get.SelectedProfile.options.m_sensetivity += Input.GetAxis("JoyAxisX") * Time.unscaledDeltaTime;
                    }
                }
                GUILayout.Label(MainGame.Get.SelectedProfile.options.m_sensetivity.ToString("F1"), GUILayout.Width(50));
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal(GUILayout.Height(20));
                GUILayout.Label("Invert", GUILayout.Width(100));
                MainGame.Get.SelectedProfile.options.m_invert = GUILayout.Toggle(MainGame.Get.SelectedProfile.options.m_invert, string.Empty, GUILayout.Width(15));
                if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 1)
                {
                    GUI.color = Color.red * 0.5f;
                    style.normal.background = HUD.Get.White;
                    GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
                    GUI.color = Color.white;
                    style.normal.background = null;
                    // Invert flips at most once every 0.5 s while the stick is pushed.
                    if (nextButtonChange > 0.5f && Input.GetAxis("JoyAxisX") != 0)
                    {
                        nextButtonChange = 0;
                        MainGame.Get.SelectedProfile.options.m_invert = !MainGame.Get.SelectedProfile.options.m_invert;
                    }
                }
                GUILayout.EndHorizontal();
                break;
        }

        GUILayout.EndVertical();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        Back();
        GUILayout.Space(200);
        // Accept applies the settings and saves the profiles before fading to main.
        if (GUILayout.Button(HUD.Get.Accept, GUILayout.Width(20), GUILayout.Height(20)))
        {
            ApplyOptions();
            // Saving the profiles also saves the options, and keeps the key bindings with the profile.
            MainGame.Get.saves.SaveProfiles();
            StartCoroutine(MenuChange(MenuState.MAIN, 1f));
        }
        GUILayout.FlexibleSpace();
        GUILayout.Space(100);
        GUILayout.EndHorizontal();
        WindowBotSpacing();
    }

    /// <summary>
    /// Pushes the selected profile's options into the engine, camera effects and scene lights, and
    /// takes a new snapshot so a later Back restores these values. changeres false skips the
    /// resolution change and the settings file write. Past the reflection step a main camera is
    /// required.
    /// </summary>
    public void ApplyOptions(bool changeres = true)
    {
        Options options = MainGame.Get.SelectedProfile.options;
        tmpOptions = new Options();
        tmpOptions.SetValues(MainGame.Get.SelectedProfile.options);
        is_tmpOptions = true;
        if (Camera.main && MainGame.Get.GameHasStarted)
        {
            // Field of view is only set in a started game.
            Camera.main.fieldOfView = options.g_fov;
        }
        // The GraphicQuality value is used directly as the quality level index.
        QualitySettings.SetQualityLevel((int)options.g_quality);
        // Texture quality 3 gives limit 0, full-size textures; 0 gives limit 3, where each step
        // halves texture size.
        QualitySettings.masterTextureLimit = 3 - options.g_textQuality;
        // Shadow quality q gives distance 5q and q cascades: quality 2 means 10 units and 2
        // cascades, and quality 0 gives distance 0.
        QualitySettings.shadowDistance = 5 * options.g_shadowQuality;
        QualitySettings.shadowCascades = options.g_shadowQuality;
        if (changeres)
        {
            // The stored index is used only when the list has that many entries; otherwise nothing
            // changes and the editor message is logged.
            if (Screen.resolutions.Length > options.g_resolution)
            {
                // The resolution is only set when it differs from the current one.
                if (!Screen.currentResolution.Equals(Screen.resolutions[options.g_resolution]))
                {
                    Screen.SetResolution(Screen.resolutions[options.g_resolution].width, Screen.resolutions[options.g_resolution].height, MainGame.Get.SelectedProfile.options.g_fullscreen, Screen.resolutions[options.g_resolution].refreshRate);
                    Debug.Log("Applied options and resolutions");
                }
                else
                {
                    Debug.Log("Screen resolution was the same as current:" + Screen.currentResolution.width + "vs" + Screen.resolutions[options.g_resolution].width);
                }

                // Width, height and fullscreen go into the save manager's settings file, which is
                // then written.
                gameObject.GetComponent<SaveManager>().inioptions.resolutionx = Screen.resolutions[options.g_resolution].width;
                gameObject.GetComponent<SaveManager>().inioptions.resolutiony = Screen.resolutions[options.g_resolution].height;
            }
            else
            {
                Debug.Log("NO RESOLUTIONS: in editor");
            }
            gameObject.GetComponent<SaveManager>().inioptions.fullscreen = Screen.fullScreen;
            gameObject.GetComponent<SaveManager>().SaveIni();
        }
        // Listener volume follows the SFX setting.
        AudioListener.volume = options.a_sfxvolume;
        //Reflection
        if (Camera.main && Camera.main.GetComponent<CandelaSSRR>())
        {
            // Reflections turn off at quality 0 and on at any other level.
            if (MainGame.Get.SelectedProfile.options.g_reflectionQuality == 0)
            {
                Camera.main.GetComponent<CandelaSSRR>().enabled = false;
            }
            else
            {
                Camera.main.GetComponent<CandelaSSRR>().enabled = true;
            }
        }

        //Lightshafts
        LightShafts[] shafts = UnityEngine.Object.FindObjectsOfType<LightShafts>();
        if (shafts.Length > 0)
        {
            foreach (LightShafts l in shafts)
            {
                l.enabled = MainGame.Get.SelectedProfile.options.g_lightshafts;
            }
        }

        //Ambient obscurance
        if (Camera.main.GetComponent<AmbientObscurance>())
        {
            // Older ambient occlusion components are removed and an SSAOPro one is ensured, then
            // enabled by the SSAO option and given fixed parameters.
            Destroy(Camera.main.GetComponent<AmbientObscurance>());
        }
        else if (Camera.main.GetComponent<SSAOEffect>())
        {
            Destroy(Camera.main.GetComponent<SSAOEffect>());
        }
        if (!Camera.main.GetComponent<SSAOPro>())
        {
            Camera.main.gameObject.AddComponent<SSAOPro>();
        }

        Camera.main.GetComponent<SSAOPro>().enabled = MainGame.Get.SelectedProfile.options.g_ssao;
        var ssao = Camera.main.GetComponent<SSAOPro>();
        ssao.Intensity = 2.25f;
        ssao.Radius = 0.075f;
        ssao.Distance = 4.5f;
        ssao.Bias = 0.2f;
        ssao.Blur = SSAOPro.BlurMode.Bilateral;
        ssao.BlurDownsampling = true;

        //FXAA
        if (Camera.main.GetComponent<AntialiasingAsPostEffect>())
        {
            Camera.main.GetComponent<AntialiasingAsPostEffect>().enabled = MainGame.Get.SelectedProfile.options.g_fxaa;
        }

        //BrightnessContrast
        if (Camera.main.GetComponent<CC_BrightnessContrastGamma>())
        {
            // The brightness component is removed and a new one added on each call; its gamma
            // takes the brightness option, 0 to 2.
            Destroy(Camera.main.GetComponent<CC_BrightnessContrastGamma>());

        }
        var bright = Camera.main.gameObject.AddComponent<CC_BrightnessContrastGamma>();
        if (!bright.enabled) { bright.enabled = true; }
        bright.gamma = MainGame.Get.SelectedProfile.options.g_brightness;

        //Turn off sun if low
        if (options.g_quality == GraphicQuality.Low)
        {
            // Every object tagged Sun has its light turned off at Low quality and on at any other.
            GameObject[] suns = GameObject.FindGameObjectsWithTag("Sun");
            foreach (GameObject sun in suns)
            {
                sun.light.enabled = false;
            }
        }
        else
        {
            GameObject[] suns = GameObject.FindGameObjectsWithTag("Sun");
            foreach (GameObject sun in suns)
            {
                sun.light.enabled = true;
            }
        }

    }
    /// <summary>
    /// Quality preset: sets texture, shadow, reflection, filtering and antialiasing levels to the
    /// preset's number, so a preset with value 2 sets all five to 2. SSAO, FXAA and light shafts
    /// are off for Low and Medium and on for High and Mental.
    /// </summary>
    private void SetQuality(GraphicQuality level)
    {
        MainGame.Get.SelectedProfile.options.g_textQuality = (int)level;
        MainGame.Get.SelectedProfile.options.g_shadowQuality = (int)level;
        MainGame.Get.SelectedProfile.options.g_reflectionQuality = (int)level;
        MainGame.Get.SelectedProfile.options.g_texturefiltering = (int)level;
        MainGame.Get.SelectedProfile.options.g_antialising = (int)level;

        switch (level)
        {
            case GraphicQuality.Low:
                MainGame.Get.SelectedProfile.options.g_ssao = false;
                MainGame.Get.SelectedProfile.options.g_fxaa = false;
                MainGame.Get.SelectedProfile.options.g_lightshafts = false;
                break;

            case GraphicQuality.Medium:
                MainGame.Get.SelectedProfile.options.g_ssao = false;
                MainGame.Get.SelectedProfile.options.g_fxaa = false;
                MainGame.Get.SelectedProfile.options.g_lightshafts = false;
                break;

            case GraphicQuality.High:
                MainGame.Get.SelectedProfile.options.g_ssao = true;
                MainGame.Get.SelectedProfile.options.g_fxaa = true;
                MainGame.Get.SelectedProfile.options.g_lightshafts = true;
                break;

            case GraphicQuality.Mental:
                MainGame.Get.SelectedProfile.options.g_ssao = true;
                MainGame.Get.SelectedProfile.options.g_fxaa = true;
                MainGame.Get.SelectedProfile.options.g_lightshafts = true;
                break;
        }
    }
    private void GraphicsOptions()
    {
        // Twelve rows, gamepad rows 0 to 11 from resolution down to FXAA; stick steps on this tab
        // are throttled to 0.25 s.
        if (selectedMainbutton >= 11)
        {
            selectedMainbutton = 11;
        }
        if (selectedMainbutton < 0)
        {
            selectedMainbutton = 0;
        }
        //Resolution
        GUILayout.BeginHorizontal(GUILayout.Width(250));
        GUIStyle style = new GUIStyle();
        style.alignment = TextAnchor.UpperLeft;
        style.normal.textColor = Color.white;
        style.padding.top = 6;
        GUILayout.Label("Resolution", style, GUILayout.Width(100));
        Resolution[] resolutions = Screen.resolutions;
        // '<' only steps down while the index is above 2.
        if (GUILayout.Button("<") && MainGame.Get.SelectedProfile.options.g_resolution > 2)
        {
            MainGame.Get.SelectedProfile.options.g_resolution--;
        }
        // If the stored index is beyond Screen.resolutions, as when the list is empty, the label
        // shows the current resolution.
        string resolutionstring = Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString();
        if (Screen.resolutions.Length > MainGame.Get.SelectedProfile.options.g_resolution)
        {
            resolutionstring = Screen.resolutions[MainGame.Get.SelectedProfile.options.g_resolution].width.ToString() + "x" + Screen.resolutions[MainGame.Get.SelectedProfile.options.g_resolution].height.ToString();
        }
        style.alignment = TextAnchor.UpperCenter;

        GUILayout.Label(resolutionstring, style, GUILayout.Width(200));
        if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 0)
        {
            GUI.color = Color.red * 0.5f;
            style.normal.background = HUD.Get.White;
            GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
            GUI.color = Color.white;
            style.normal.background = null;
            if (nextButtonChange > 0.25f && Input.GetAxis("JoyAxisX") != 0)
            {
                // The axis is truncated to an int, so only a full push changes the index: 0.8
                // gives 0, 1.0 gives one step. The result is clamped to 0 … length − 1.
                MainGame.Get.SelectedProfile.options.g_resolution = Mathf.Max(0, Mathf.Min(MainGame.Get.SelectedProfile.options.g_resolution + (int)Input.GetAxis("JoyAxisX"), Screen.resolutions.Length - 1));
                nextButtonChange = 0;
            }
        }
        if (GUILayout.Button(">") && MainGame.Get.SelectedProfile.options.g_resolution < Screen.resolutions.Length - 1)
        {
            MainGame.Get.SelectedProfile.options.g_resolution++;
        }
        GUILayout.EndHorizontal();

        //Fullscreen
        GUILayout.BeginHorizontal(GUILayout.Width(250));
        GUILayout.Label("Fullscreen", GUILayout.Width(100));
        MainGame.Get.SelectedProfile.options.g_fullscreen = GUILayout.Toggle(MainGame.Get.SelectedProfile.options.g_fullscreen, string.Empty, GUILayout.Width(15));
        if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 1)
        {
            GUI.color = Color.red * 0.5f;
            style.normal.background = HUD.Get.White;
            GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
            GUI.color = Color.white;
            style.normal.background = null;
            if (nextButtonChange > 0.25f && Input.GetAxis("JoyAxisX") != 0)
            {
                MainGame.Get.SelectedProfile.options.g_fullscreen = !MainGame.Get.SelectedProfile.options.g_fullscreen;
                nextButtonChange = 0;
            }
        }
        GUILayout.EndHorizontal();

        //Field of View
        GUILayout.BeginHorizontal(GUILayout.Width(250));
        GUILayout.Label("Field of view", GUILayout.Width(100));
        // Field of view runs 50–110. A gamepad step adds axis × unscaledDeltaTime, about 0.017 at
        // full push and 60 fps, once per 0.25 s.
        MainGame.Get.SelectedProfile.options.g_fov = GUILayout.HorizontalSlider(MainGame.Get.SelectedProfile.options.g_fov, 50.0f, 110f, GUILayout.Width(200));
        if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 2)
        {
            GUI.color = Color.red * 0.5f;
            style.normal.background = HUD.Get.White;
            GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
            GUI.color = Color.white;
            style.normal.background = null;
            if (nextButtonChange > 0.25f && Input.GetAxis("JoyAxisX") != 0)
            {
                MainGame.Get.SelectedProfile.options.g_fov += Input.GetAxis("JoyAxisX") * Time.unscaledDeltaTime;
                nextButtonChange = 0;
            }
        }
        GUILayout.Label(MainGame.Get.SelectedProfile.options.g_fov.ToString("F0"), GUILayout.Width(50));
        GUILayout.EndHorizontal();

        //Brightness
        GUILayout.BeginHorizontal(GUILayout.Width(250));
        GUILayout.Label("Brightness", GUILayout.Width(100));
        MainGame.Get.SelectedProfile.options.g_brightness = GUILayout.HorizontalSlider(MainGame.Get.SelectedProfile.options.g_brightness, 0f, 2f, GUILayout.Width(200));
        // The shown value is the slider minus 1: the 0–2 range reads as −1.0 to 1.0, and 1 reads
        // as 0.0.
        float adjustedbrightness = -1f + MainGame.Get.SelectedProfile.options.g_brightness;
        if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 3)
        {
            GUI.color = Color.red * 0.5f;
            style.normal.background = HUD.Get.White;
            GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
            GUI.color = Color.white;
            style.normal.background = null;
            if (nextButtonChange > 0.25f && Input.GetAxis("JoyAxisX") != 0)
            {
                MainGame.Get.SelectedProfile.options.g_brightness += Input.GetAxis("JoyAxisX") * Time.unscaledDeltaTime;
                nextButtonChange = 0;
            }
        }
        GUILayout.Label(adjustedbrightness.ToString("F1"), GUILayout.Width(50));
        GUILayout.EndHorizontal();

        //Quality
        GUILayout.BeginHorizontal(GUILayout.Width(250));
        GUILayout.Label("Quality", GUILayout.Width(100));
        // The slider value is truncated to a whole level: 2.7 becomes 2.
        float tmpquality = (int)MainGame.Get.SelectedProfile.options.g_quality;
        MainGame.Get.SelectedProfile.options.g_quality = (GraphicQuality)((int)GUILayout.HorizontalSlider(tmpquality, 0f, 3f, GUILayout.Width(200)));
        int qualityint = (int)MainGame.Get.SelectedProfile.options.g_quality;
        GraphicQuality quality = (GraphicQuality)qualityint;
        // A new level applies its preset to the rows below, overwriting them on that pass.
        if (quality != lastquality)
        {
            lastquality = quality;
            SetQuality(quality);
        }
        if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 4)
        {
            GUI.color = Color.red * 0.5f;
            style.normal.background = HUD.Get.White;
            GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
            GUI.color = Color.white;
            style.normal.background = null;
            if (nextButtonChange > 0.25f && Input.GetAxis("JoyAxisX") != 0)
            {
                // Gamepad steps change the level by the truncated axis, so only a full push moves
                // it.
                MainGame.Get.SelectedProfile.options.g_quality += (int)Input.GetAxis("JoyAxisX");
                nextButtonChange = 0;
            }
        }
        GUILayout.Label(quality.ToString(), GUILayout.Width(50));
        GUILayout.EndHorizontal();

        //TextQuality
        GUILayout.BeginHorizontal(GUILayout.Width(250));
        GUILayout.Label("Texture Quality", GUILayout.Width(100));
        float texqualfloat = MainGame.Get.SelectedProfile.options.g_textQuality;
        // Detail levels are truncated slider values 0–3, each labelled with the GraphicQuality
        // name of the same number.
        MainGame.Get.SelectedProfile.options.g_textQuality = (int)(GUILayout.HorizontalSlider(texqualfloat, 0f, 3f, GUILayout.Width(200)));
        if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 5)
        {
            GUI.color = Color.red * 0.5f;
            style.normal.background = HUD.Get.White;
            GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
            GUI.color = Color.white;
            style.normal.background = null;
            if (nextButtonChange > 0.25f && Input.GetAxis("JoyAxisX") != 0)
            {
                MainGame.Get.SelectedProfile.options.g_textQuality += (int)Input.GetAxis("JoyAxisX");
                nextButtonChange = 0;
            }
        }
        GUILayout.Label(((GraphicQuality)MainGame.Get.SelectedProfile.options.g_textQuality).ToString(), GUILayout.Width(50));
        GUILayout.EndHorizontal();

        //ShadowQuality
        GUILayout.BeginHorizontal(GUILayout.Width(250));
        GUILayout.Label("Shadow Quality", GUILayout.Width(100));
        MainGame.Get.SelectedProfile.options.g_shadowQuality = (int)(GUILayout.HorizontalSlider(MainGame.Get.SelectedProfile.options.g_shadowQuality, 0f, 3f, GUILayout.Width(200)));
        if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 6)
        {
            GUI.color = Color.red * 0.5f;
            style.normal.background = HUD.Get.White;
            GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
            GUI.color = Color.white;
            style.normal.background = null;
            if (nextButtonChange > 0.25f && Input.GetAxis("JoyAxisX") != 0)
            {
                MainGame.Get.SelectedProfile.options.g_shadowQuality += (int)Input.GetAxis("JoyAxisX");
                nextButtonChange = 0;
            }
        }
        GUILayout.Label(((GraphicQuality)MainGame.Get.SelectedProfile.options.g_shadowQuality).ToString(), GUILayout.Width(50));
        GUILayout.EndHorizontal();

        //Texture Filtering
        GUILayout.BeginHorizontal(GUILayout.Width(250));
        GUILayout.Label("Filtering", GUILayout.Width(100));
        MainGame.Get.SelectedProfile.options.g_texturefiltering = (int)(GUILayout.HorizontalSlider(MainGame.Get.SelectedProfile.options.g_texturefiltering, 0f, 3f, GUILayout.Width(200)));
        if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 7)
        {
            GUI.color = Color.red * 0.5f;
            style.normal.background = HUD.Get.White;
            GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
            GUI.color = Color.white;
            style.normal.background = null;
            if (nextButtonChange > 0.25f && Input.GetAxis("JoyAxisX") != 0)
            {
                MainGame.Get.SelectedProfile.options.g_texturefiltering += (int)Input.GetAxis("JoyAxisX");
                nextButtonChange = 0;
            }
        }
        GUILayout.Label(((GraphicQuality)MainGame.Get.SelectedProfile.options.g_texturefiltering).ToString(), GUILayout.Width(50));
        GUILayout.EndHorizontal();

        //Reflection
        GUILayout.BeginHorizontal(GUILayout.Width(250));
        GUILayout.Label("Reflection ", GUILayout.Width(100));
        MainGame.Get.SelectedProfile.options.g_reflectionQuality = (int)(GUILayout.HorizontalSlider(MainGame.Get.SelectedProfile.options.g_reflectionQuality, 0f, 3f, GUILayout.Width(200)));
        if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 8)
        {
            GUI.color = Color.red * 0.5f;
            style.normal.background = HUD.Get.White;
            GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
            GUI.color = Color.white;
            style.normal.background = null;
            if (nextButtonChange > 0.25f && Input.GetAxis("JoyAxisX") != 0)
            {
                MainGame.Get.SelectedProfile.options.g_reflectionQuality += (int)Input.GetAxis("JoyAxisX");
                nextButtonChange = 0;
            }
        }
        GUILayout.Label(((GraphicQuality)MainGame.Get.SelectedProfile.options.g_reflectionQuality).ToString(), GUILayout.Width(50));
        GUILayout.EndHorizontal();

        //Lightshafts
        GUILayout.BeginHorizontal(GUILayout.Width(250));
        GUILayout.Label("Lightshafts", GUILayout.Width(100));
        MainGame.Get.SelectedProfile.options.g_lightshafts = GUILayout.Toggle(MainGame.Get.SelectedProfile.options.g_lightshafts, string.Empty, GUILayout.Width(15));
        if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 9)
        {
            GUI.color = Color.red * 0.5f;
            style.normal.background = HUD.Get.White;
            GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
            GUI.color = Color.white;
            style.normal.background = null;
            if (nextButtonChange > 0.25f && Input.GetAxis("JoyAxisX") != 0)
            {
                MainGame.Get.SelectedProfile.options.g_lightshafts = !MainGame.Get.SelectedProfile.options.g_lightshafts;
                nextButtonChange = 0;
            }
        }
        GUILayout.EndHorizontal();

        //SSAO
        GUILayout.BeginHorizontal(GUILayout.Width(250));
        GUILayout.Label("SSAO", GUILayout.Width(100));
        MainGame.Get.SelectedProfile.options.g_ssao = GUILayout.Toggle(MainGame.Get.SelectedProfile.options.g_ssao, string.Empty, GUILayout.Width(15));
        if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 10)
        {
            GUI.color = Color.red * 0.5f;
            style.normal.background = HUD.Get.White;
            GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
            GUI.color = Color.white;
            style.normal.background = null;
            if (nextButtonChange > 0.25f && Input.GetAxis("JoyAxisX") != 0)
            {
                MainGame.Get.SelectedProfile.options.g_ssao = !MainGame.Get.SelectedProfile.options.g_ssao;
                nextButtonChange = 0;
            }
        }
        GUILayout.EndHorizontal();

        //FXAAA
        GUILayout.BeginHorizontal(GUILayout.Width(250));
        GUILayout.Label("FXAA", GUILayout.Width(100));
        MainGame.Get.SelectedProfile.options.g_fxaa = GUILayout.Toggle(MainGame.Get.SelectedProfile.options.g_fxaa, string.Empty, GUILayout.Width(15));
        if (MainGame.Get.input.JoysticAttached && selectedMainbutton == 11)
        {
            GUI.color = Color.red * 0.5f;
            style.normal.background = HUD.Get.White;
            GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, style);
            GUI.color = Color.white;
            style.normal.background = null;
            if (nextButtonChange > 0.25f && Input.GetAxis("JoyAxisX") != 0)
            {
                MainGame.Get.SelectedProfile.options.g_fxaa = !MainGame.Get.SelectedProfile.options.g_fxaa;
                nextButtonChange = 0;
            }
        }
        GUILayout.EndHorizontal();
    }

    private void ProfileWindow(int WindowID)
    {
        // Profile picker with two modes switched by profileNaming: a row of slots with delete
        // buttons, and a name field for an uncreated slot.
        GUI.color = new Color(1, 1, 1, windowAlpha);
        GUILayout.FlexibleSpace();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        if (profileNaming)
        {
            plrname = GUILayout.TextField(plrname, 10, GUILayout.Width(200));
            // Illegal characters are removed as they are typed: "a-b#c" becomes "abc".
            plrname = Regex.Replace(plrname, illegals, string.Empty);
            if (GUILayout.Button(HUD.Get.Decline, GUILayout.Width(20), GUILayout.Height(20)))
            {
                profileNaming = false;
            }
            // Accept stays disabled for names shorter than three characters or already used by
            // another profile.
            if (profiles.Exists(o => o.name == plrname) || plrname.Length < 3)
            {
                GUI.enabled = false;
            }
            // Return also accepts, but only while enabled and not on the Layout pass.
            if (GUILayout.Button(HUD.Get.Accept, GUILayout.Width(20), GUILayout.Height(20)) || (Event.current.keyCode == KeyCode.Return && GUI.enabled && Event.current.type != EventType.Layout))
            {
                // Naming turns the slot into a created profile with fresh stats, saves all
                // profiles and resets the skills.
                MainGame.Get.SelectedProfile.name = plrname;
                MainGame.Get.SelectedProfile.created = true;
                MainGame.Get.SelectedProfile.data = new OptionsData();
                MainGame.Get.saves.SaveProfiles();

                MainGame.Get.SelectedProfile.options = MainGame.Get.SelectedProfile.options;
                profileNaming = false;
                SkillEditor.Get.Reset();
                SkillEditor.Get.SkillPoints = 0;
                // In a started game the menu scene is reloaded, which runs OnLevelWasLoaded's menu
                // branch; otherwise it fades to the main window.
                if (MainGame.Get.GameHasStarted)
                {
                    StopAllCoroutines();

                    Application.LoadLevel("Menu");
                }
                else
                {
                    StartCoroutine(StateChange(State.MENU, 1f));
                    StartCoroutine(MenuChange(MenuState.MAIN, 1f));
                }
            }
            GUI.enabled = true;
        }
        else
        {
            GUIStyle style = new GUIStyle(MainGame.Get.MenuSkin.GetStyle("Button"));
            style.normal.background = HUD.Get.SlotText;
            style.alignment = TextAnchor.MiddleCenter;
            style.normal.textColor = Color.white;
            style.fontSize = 14;

            // cn counts created profiles for the clean-up check below.
            int cn = 0;
            foreach (Profile profile in profiles)
            {
                if (profile.created)
                {
                    if (GUILayout.Button(profile.name.ToString(), style, GUILayout.Width(100), GUILayout.Height(100)))
                    {
                        if (MainGame.Get && MainGame.Get.GameHasStarted)
                        {
                            Debug.Log(MainGame.Get.GameHasStarted + " " + profile.name + " " + MainGame.Get.SelectedProfile.name);
                            // In a started game picking another profile saves and reloads the menu
                            // scene; picking the current one only logs.
                            if (MainGame.Get.SelectedProfile != profile)
                            {
                                MainGame.Get.SelectedProfile = profile;
                                MainGame.Get.SelectedProfile.options = MainGame.Get.SelectedProfile.options;
                                SkillEditor.Get.Reset();
                                SkillEditor.Get.SkillPoints = 0;

                                MainGame.Get.saves.SaveProfiles();

                                if (MainGame.Get.GameHasStarted)
                                {
                                    Get.menustate = MenuState.MAIN;
                                    Get.state = State.MENU;

                                    Application.LoadLevel("Menu");
                                }
                            }
                        }
                        else
                        {
                            // Before a game starts, picking a profile selects it, saves and fades
                            // to main.
                            StartCoroutine(StateChange(State.MENU, 1f));
                            StartCoroutine(MenuChange(MenuState.MAIN, 1f));
                            MainGame.Get.SelectedProfile = profile;
                            MainGame.Get.saves.SaveProfiles();
                        }
                    }
                    cn++;
                }
                else
                {
                    // An uncreated slot becomes the selected profile with fresh options and opens
                    // the name field.
                    if (GUILayout.Button(profile.name.ToString(), style, GUILayout.Width(100), GUILayout.Height(100)))
                    {
                        MainGame.Get.SelectedProfile = profile;
                        profile.options = new Options();
                        profileNaming = true;
                    }
                }
                // A 10 px square at the slot's right edge, its bottom at the slot's top.
                Rect deleteRect = new Rect(GUILayoutUtility.GetLastRect().x + GUILayoutUtility.GetLastRect().width, GUILayoutUtility.GetLastRect().y - 10, 10, 10);
                // && binds tighter than ||, so this reads (game started and slot is current) or
                // slot named "New Profile": the active profile can't be deleted in play, and
                // placeholder slots never.
                if (MainGame.Get.GameHasStarted && profile == MainGame.Get.SelectedProfile || profile.name == "New Profile")
                {
                    GUI.enabled = false;
                }

                if (GUI.Button(deleteRect, HUD.Get.Decline, style))
                {
                    Profile prof = profile;
                    // Deleting waits for confirmation. The delegate deletes the profile's file,
                    // resets the slot, saves the profiles, lets the clean-up below run again and
                    // fades back to the picker.
                    confEvent = delegate ()
                    {
                        MainGame.Get.saves.DeleteProfileFile(prof);
                        profilesCleared = false;
                        prof.Reset();
                        MainGame.Get.saves.SaveProfiles();
                        StartCoroutine(MenuChange(MenuState.PROFILE, 0.5f));
                    };
                    StartCoroutine(MenuChange(MenuState.CONFIRM, 0.5f));
                }
                GUI.enabled = true;

                GUILayout.Space(25);
            }
            // With no created profile left, ClearProfiles runs once, until a deletion resets the
            // flag.
            if (cn == 0 && !profilesCleared)
            {
                profilesCleared = true;
                MainGame.Get.saves.ClearProfiles();
                Debug.Log("Cleared profiles");
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
    }

    /// <summary>
    /// Escape during the splash unloads it, and StartRoutine's wait ends once MovieInstance is
    /// null. Escape during the prologue stops every coroutine, StartRoutine included, and does its
    /// closing steps here instead: audio, cursor, then fades to the menu and profile picker.
    /// </summary>
    void CheckSkips()
    {
        if (state == State.INTRO || state == State.SPLASH)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (state == State.SPLASH)
                {
                    avplayer.UnloadMovie();
                    Debug.Log("Unloaded movie");
                }
                //If intro
                else
                {
                    Camera.main.transform.GetComponent<AVProWindowsMediaMovie>().UnloadMovie();
                    StopAllCoroutines();
                    UnityEngine.AudioListener.volume = MainGame.Get.SelectedProfile.options.a_sfxvolume;
                    alpha = 0;
                    Screen.lockCursor = false;
                    Screen.showCursor = true;
                    StartCoroutine(StateChange(State.MENU, 1f));
                    StartCoroutine(MenuChange(MenuState.PROFILE, 1f));
                }
            }
        }
    }
    /// <summary>
    /// Movie component on the main camera, fetched at the start of StartRoutine; CheckSub,
    /// ReadSubtitles and CheckSkips use it.
    /// </summary>
    AVProWindowsMediaMovie avplayer;
    /// <summary>
    /// Startup sequence: hidden cursor and muted audio, splash movie, prologue movie, then the
    /// menu. Each fade moves alpha by unscaled frame time, so it takes about a second.
    /// </summary>
    IEnumerator StartRoutine()
    {
        Screen.lockCursor = true;
        Screen.showCursor = false;
        AudioListener.volume = 0;
        avplayer = Camera.main.transform.GetComponent<AVProWindowsMediaMovie>();
        // Normal time scale, so the scaled WaitForSeconds calls below last as long as stated.
        Time.timeScale = 1;

        // AudioListener.volume is forced to 0 on every frame of the movies, so nothing else can
        // raise it meanwhile.
        while (alpha > 0)
        {
            UnityEngine.AudioListener.volume = 0;
            alpha -= Time.unscaledDeltaTime;
            yield return null;
        }

        // Entering SPLASH makes OnGUI call SplashVideo, which loads the movie.
        state = State.SPLASH;
        while (alpha < 1)
        {
            UnityEngine.AudioListener.volume = 0;
            alpha += Time.unscaledDeltaTime;
            yield return null;
        }
        // Gives SplashVideo time to load the movie; while MovieInstance is still null the loop
        // below would end at once.
        yield return new WaitForSeconds(1);
        // && binds before ||, so the loop waits while the splash is more than 60 frames from its
        // end, or while state is anything but SPLASH. A 3000-frame movie ends the wait at frame
        // 2940.
        while (avplayer.MovieInstance != null && avplayer.MovieInstance.DisplayFrame < avplayer.MovieInstance.DurationFrames - 60 || state != State.SPLASH)
        {
            //Pointless to wait very last frame
            UnityEngine.AudioListener.volume = 0;
            yield return null;
        }
        if (avplayer.MovieInstance != null)
        {
            avplayer.UnloadMovie();
        }
        Debug.Log("Changing to next movie");
        while (alpha > 0)
        {
            alpha -= Time.unscaledDeltaTime;
            yield return null;
        }
        // INTRO with cutstarted cleared makes IntroVideo load the prologue.
        state = State.INTRO;
        cutstarted = false;
        while (alpha < 1)
        {
            alpha += Time.unscaledDeltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(1);
        // A movie that did not load leaves MovieInstance null, and the intro ends at once.
        while (avplayer.MovieInstance != null && avplayer.MovieInstance.DisplayFrame < avplayer.MovieInstance.DurationFrames - 60)
        {
            UnityEngine.AudioListener.volume = 0;
            yield return null;
        }
        avplayer.UnloadMovie();
        while (alpha > 0)
        {
            alpha -= Time.unscaledDeltaTime;
            yield return null;
        }
        // The final fade into the menu raises the listener volume with alpha and fades in the
        // window.
        state = State.MENU;
        while (alpha < 1)
        {
            UnityEngine.AudioListener.volume = alpha;
            alpha += Time.unscaledDeltaTime;
            windowAlpha += Time.unscaledDeltaTime;
            yield return null;
        }
        // Closing steps: cursor back, listener at the profile's SFX volume, menu music.
        Screen.lockCursor = false;
        Screen.showCursor = true;
        UnityEngine.AudioListener.volume = MainGame.Get.SelectedProfile.options.a_sfxvolume;

        MusicManager.Get.ChangeSong("b1s_TheBatsAreOut", false);
    }

    public void StartNewGame()
    {
        // Ignored while loading, so only one load runs at a time.
        if (state != State.LOADING)
        {
            StartCoroutine(NewGame());
        }
    }

    /// <summary>
    /// New-game load: time almost frozen, the loading screen, a one-second pause on unscaled time,
    /// then the scene at build index 1 loaded asynchronously. OnLevelWasLoaded finishes the
    /// hand-off to play.
    /// </summary>
    IEnumerator NewGame()
    {
        Time.timeScale = 0.00001f;
        float timer = 1f;
        state = State.LOADING;
        // Runs until timer drops below 0, about one second of real time even with the time scale
        // near 0.
        while (0f <= timer)
        {
            timer -= Time.unscaledDeltaTime;
            yield return null;
        }
        // Stored so the loading screen can show its progress.
        asyncoperation = Application.LoadLevelAsync(1);
        while (!asyncoperation.isDone)
        {
            yield return asyncoperation;
        }
        Debug.Log("Loading complete");
    }

    /// <summary>
    /// Current asynchronous scene load, read by the loading screen for its progress bar; null until
    /// a load starts.
    /// </summary>
    public AsyncOperation asyncoperation;
    public void LoadLevel(string name)
    {
        // A second call while loading is ignored.
        if (state != State.LOADING)
        {
            StartCoroutine(LoadLevelSeq(name));
        }
    }

    IEnumerator LoadLevelSeq(string name)
    {

        // LOADING comes first so further calls are ignored and OnGUI shows the loading screen
        // while the exit save runs.
        state = State.LOADING;
        Debug.Log("Saving game.");

        //Force save game as opposed to quicksave
        MainGame.Get.saves.SaveGame(SaveManager.SaveType.LEVELEXIT, "start", name);

        // Clears the save manager's cached items, enemies and WPConts from the level being left.
        MainGame.Get.saves.Items.Clear();
        MainGame.Get.saves.Enemies.Clear();
        MainGame.Get.saves.WPConts.Clear();

        Debug.Log("Unloading unused assets.");
        yield return null;
        // One frame after the save, unused assets are released, then a half-second pause in scaled
        // time runs before the new scene loads by name.
        Resources.UnloadUnusedAssets();
        yield return new WaitForSeconds(0.5f);
        asyncoperation = Application.LoadLevelAsync(name);
        while (!asyncoperation.isDone)
        {
            yield return asyncoperation;
        }
        Debug.Log("Loading complete");
    }

    public void ChangeMenu(MenuState stat)
    {
        // Public wrapper with a one-second fade.
        StartCoroutine(MenuChange(stat, 1));
    }

    /// <summary>
    /// Target of the newest MenuChange. It differs from menustate during a fade, and it is how
    /// overlapping fades notice they were superseded.
    /// </summary>
    MenuState fadeState = MenuState.MAIN;
    /// <summary>
    /// Fades the current sub-window out, switches menustate and fades the new one in; time covers
    /// both halves, so time 1 gives 0.5 s out and 0.5 s in, and 0.5 gives 0.25 s each. When calls
    /// overlap the newest wins: it takes fadeState and older ones stop at their next check.
    /// </summary>
    IEnumerator MenuChange(MenuState stat, float time)
    {
        // CONTINUE restores normal time and a fixed step of 0.02 s.
        if (stat == MenuState.CONTINUE)
        {
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02F;
        }

        if (Audio.Get)
        {
            Audio.Get.HudSound(Audio.Get.HudSnd_MenuChange);
        }

        // A request for the state already being faded to is dropped, except MAIN, which can be
        // requested again.
        if (stat == fadeState && stat != MenuState.MAIN)
        {
            yield break;
        }
        fadeState = stat;

        while (windowAlpha > 0f)
        {
            windowAlpha -= Time.unscaledDeltaTime / (time / 2f);
            if (fadeState != stat)
            {
                yield break;
            }
            yield return null;
        }
        // The switch happens after the current frame's GUI passes.
        yield return new WaitForEndOfFrame();
        // Entering LOAD or SAVE rebuilds the save list; SAVE hides the reserved names.
        if (stat == MenuState.LOAD)
        {
            ListSaveFiles(false);
        }
        if (stat == MenuState.SAVE)
        {
            ListSaveFiles(true);
        }
        // lastMenuState only changes on a real change, so re-entering the same window keeps the
        // earlier one for ConfirmWindow.
        if (stat != menustate)
        {
            lastMenuState = menustate;
        }
        menustate = stat;
        while (windowAlpha < 1.0f)
        {
            windowAlpha += Time.unscaledDeltaTime / (time / 2f);
            if (fadeState != stat)
            {
                yield break;
            }
            yield return null;
        }
        // Name entry ends only after a completed fade-in, not when the fade was superseded.
        profileNaming = false;
    }

    /// <summary>
    /// Switches the top-level state at once and fades alpha down and mainwindowAlpha up at five
    /// times unscaled time, about 0.2 s. Afterwards it sets the HUD, blur and time scale for the
    /// new mode.
    /// </summary>
    IEnumerator StateChange(State stat, float time)
    {
        State laststate = state;
        state = stat;
        // A new loading hint for each state change.
        randtip = UnityEngine.Random.Range(0, Tips.Count - 1);
        while (alpha > 0 || mainwindowAlpha < 1f)
        {
            alpha -= Time.unscaledDeltaTime * 5f;
            mainwindowAlpha += Time.unscaledDeltaTime * 5f;
            yield return null;
        }
        // These checks read the current state, which a newer StateChange may have set, while the
        // time scale below follows this call's own target. Leaving for play in a started game
        // turns blur off and the HUD on, unless a cutscene runs.
        if (MainGame.Get && MainGame.Get.GameHasStarted && state != State.MENU)
        {
            if (Camera.main && Camera.main.GetComponent<BlurEffect>() && Camera.main.GetComponent<BlurEffect>().enabled)
            {
                Camera.main.GetComponent<BlurEffect>().enabled = false;
            }
            if (!MainGame.Get.CutsceneRunning)
            {
                HUD.Get.HudEnabled = true;
            }
        }
        // Entering the in-game menu hides the HUD and turns blur on with spread 0.
        if (state == State.MENU && MainGame.Get.GameHasStarted)
        {
            HUD.Get.HudEnabled = false;
            if (Camera.main && Camera.main.GetComponent<BlurEffect>() && !Camera.main.GetComponent<BlurEffect>().enabled)
            {
                Camera.main.GetComponent<BlurEffect>().enabled = true;
                Camera.main.GetComponent<BlurEffect>().blurSpread = 0;
            }
        }
        // The in-game menu pauses play with a time scale of 0.00001; the pre-game menu and every
        // other state run at 1.
        if (stat == State.MENU)
        {
            if (MainGame.Get.GameHasStarted)
            {
                Time.timeScale = 0.00001f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    void Intro()
    {

    }

    /// <summary>
    /// The numeric order matters: MainWindow builds buttons from value 2 up, the gamepad cursor is
    /// cast straight to MenuState, and OnGUI clamps it to 2–11, so reordering changes which window
    /// each row opens.
    /// </summary>
    public enum MenuState { PROFILE, MAIN, NEWGAME, CONTINUE, SAVE, LOAD, OPTIONS, PROFILES, STATS, CREDITS, CONFIRM, QUIT, DEBUG }
    /// <summary>
    /// Top-level modes; StartRoutine moves through SPLASH, INTRO and MENU in that order.
    /// </summary>
    public enum State { SPLASH, INTRO, MENU, GAME, LOADING }
}
