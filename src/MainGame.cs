/*
 * MainGame is the scene-wide hub that other scripts reach through the static Get accessor. It
 * holds shared prefabs, materials, layer masks and per-scene registries such as phones, burning
 * lights and fire carvers. Public calls like TopInformation, Subtitles, LeftText, HUDoverrideText
 * and UpdateObjective only store text and reset timers. OnGUI then draws that state each pass and
 * counts the timers down. Other methods tell nearby enemies about deaths, danger or supernatural
 * events through overlap spheres on the EnemyBase layer, and coroutines run world text, material
 * fades and delayed activation. Awake must bind the instance before other scripts use Get, and
 * OnLevelWasLoaded empties the per-scene lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using SmartLocalization;

public partial class MainGame : MonoBehaviour {

    /// <summary>
    /// Cached singleton. Get fills it lazily, Awake and Update set it to this when empty, and
    /// OnDestroy clears it.
    /// </summary>
    private static MainGame _instance = null;

    /// <summary>
    /// Clearing the cache makes the next Get call search the scene again instead of returning a
    /// destroyed component.
    /// </summary>
    private void OnDestroy() {
        _instance = null;
    }

    /// <summary>
    /// Searches the scene with FindObjectOfType only while the cache is empty. If no MainGame
    /// exists, the result is null, so callers such as DrawSubtitles test Get before using it.
    /// </summary>
    public static MainGame Get {
        get {
            if (_instance == null)
                _instance = FindObjectOfType(typeof(MainGame)) as MainGame;
            return _instance;
        }
    }

    /// <summary>
    /// Spawns the "WallHit" resource 0.15 units out along the surface normal so it does not sit
    /// inside the wall. Its -forward axis is turned to face along the normal. It then gets a random
    /// roll, a projector shrunk to between half and full size, and a camera shake.
    /// </summary>
    public void WallHit(Vector3 pos, Vector3 normal) {
        GameObject hit = Instantiate(Resources.Load("WallHit"), pos + normal * 0.15f, Quaternion.FromToRotation(-Vector3.forward, normal)) as GameObject;
        // The integer overload of Random.Range excludes its upper bound, so the roll is a whole
        // number of degrees from 0 to 359.
        hit.transform.Rotate(new Vector3(0f, 0f, UnityEngine.Random.Range(0, 360)));
        hit.GetComponentInChildren<Projector>().orthographicSize *= UnityEngine.Random.Range(0.5f, 1f);
        CamEffects.Get.CamShake(5f, 1f, 2.5f);
    }

    public Profile SelectedProfile;

    public enum Difficulty {
        EASY,
        MEDIUM,
        HARD,
        EXTREME
    };

    public Difficulty selectedDifficulty;

    /// <summary>
    /// Filled in Awake from the VersioIncrement component on this object and logged there.
    /// </summary>
    public string VersionNumber = "";

    /// <summary>
    /// Set in OnLevelWasLoaded: true for any scene index above 0, false for scene 0.
    /// </summary>
    public bool GameHasStarted;
    public bool MapOpen;
    public bool CutsceneRunning;
    public SaveManager saves;
    public InputManager input;
    public LevelLogger logger;
    public Font MainFont;


    public GameObject MissionText;
    public GameObject WorldTextObj;
    public GameObject PieTimer;
    public ExploderObject ExploderObjectInstance;

    /// <summary>
    /// Subtitle text, or null when no subtitle is showing. Subtitles sets it and DrawSubtitles
    /// clears it once its hold timer runs out.
    /// </summary>
    private string subtitleText = "";
    /// <summary>
    /// Seconds the fully revealed subtitle stays up; its last second also drives the fade-out
    /// alpha.
    /// </summary>
    private float subtitleTextTimer = 0.0f;
    /// <summary>
    /// Reveal progress of the current subtitle, growing at 100 units per unscaled second and
    /// compared against the text length.
    /// </summary>
    private float removeTimer;


    public GUISkin MainSkin;
    public GUISkin ShadowSkin;
    public GUISkin MenuSkin;
    public GUISkin SkillsSkin;
    public GUISkin InventorySkin;
    public GUISkin FastInventorySkin;
    public GUIStyle DefaultStyle;
    public bool Paused;
    public Texture2D Hud_MissingIcon;

    public GameObject CurrentAreaObject;
    public GameObject PositionMark;
    public Transform Soul;
    public Transform IndicatorMesh;
    public Transform CrossMesh;
    public Transform CarryEffect;
    public Transform TelekShieldEffect;
    public Transform MemoryEraseEffect;
    public Transform LifelineEffect;
    public Transform LifelineEffect02;
    public Transform LifelineEffect03;
    public Transform FireSpawn;
    public Transform ElectricitySpawn;
    public Transform PhoneHelper;
    public Transform ElectricityEffect;
    public Transform ElectricityAfterEffect;
    public Transform ExplosionEffect;
    public Transform ExplosionDust;
    public Transform FlameBurst;
    public Transform CremateEffect;
    public Transform DevilsArm;
    public Transform Hitground;
    public Transform GoreMeat;
    public Material GoreInfill;
    public Transform SkinnedBloodDecal;
    public Transform BloodSplash;
    public Transform MainBloodDecal;
    public Transform EnemyMinimap;
    public Transform DetectionIcon;
    public Transform loneDetectionIcon;
    public Transform MadnessIcon;
    public Transform ConfusedIcon;
    public Transform DeathIcon;
    public Transform DeathDetector;
    public Transform Grabber;
    public GameObject Cogs;

    public GameObject RadiusIndicator;

    public Transform ElectrocuteEffect;

    public Material highlightMaterial;
    public Material visibilityMaterial;
    /// <summary>
    /// Filled in Awake with a copy of highlightMaterial, so edits to this copy do not change the
    /// shared original.
    /// </summary>
    [HideInInspector]
    public Material highlightMatPong;
    public Material ElectrocuteMat;
    public Material ElectrifiedMat;
    public Material AcidMat;
    public Material BurnedMat;
    public Material BloodyMat;
    public Material GoreMaterial;
    public Material WireMaterial;
    public Material DecalMat;
    public Material ThrowArc;
    public Texture BurnedTexture;
    public Texture BloodyTexture;

    public LayerMask EnemyHearMask;
    public LayerMask PlayerVisiMask;
    public LayerMask WallsMask;
    public LayerMask DetectionMask;
    public LayerMask ElectricityMask;
    /// <summary>
    /// Auto-property, so Unity does not serialize it and, unlike the neighbouring masks, it has no
    /// Inspector value. It starts as an empty mask until something assigns it.
    /// </summary>
    public LayerMask RaycastMask {
        get;
        set;
    }
    public LayerMask PlayerRaycastMask;
    public LayerMask EnemyRaycastMask;
    public LayerMask LuciusLayers;

    public Transform DecalGenPrefab;

    public Material mat_TriggerArea;
    public Transform CurrentTrigger;

    public List<UnityEngine.Color> KeyColList = new List<UnityEngine.Color>();

    public List<Transform> DecalGenerator = new List<Transform>();
    /// <summary>
    /// Transforms registered through AddBurnLight and removed through RemoveBurnLight; also emptied
    /// on each level load.
    /// </summary>
    private List<Transform> burningLights = new List<Transform>();
    private List<GameObject> extinguishers = new List<GameObject>();
    public List<GameObject> Extinguishers {
        get { return extinguishers; }
        set { extinguishers = value; }
    }
    /// <summary>
    /// Fires accepted by CheckCarver, which keeps any two registered fires at least its dist apart
    /// in the XZ plane.
    /// </summary>
    public List<Fire> dangerCarvers = new List<Fire>();
    public List<Fire> DangerCarvers {
        get { return dangerCarvers; }
        set { dangerCarvers = value; }
    }

    /// <summary>
    /// Text that slides in at the right edge. LeftTextRoutine sets it and sets it back to null, and
    /// null hides the label.
    /// </summary>
    private string leftTexts = "";
    /// <summary>
    /// Phone items that Dial checks against a dialled number; emptied on level load.
    /// </summary>
    public List<Item> Phones = new List<Item>();
    public List<InteractiveCloth> Cloths = new List<InteractiveCloth>();
    /// <summary>
    /// Extra numbers Dial recognises; each entry's number string must parse as an int to be
    /// matched.
    /// </summary>
    public List<PhoneAnswer> EasterAnswers = new List<PhoneAnswer>();

    public List<MissionIcon> MissionIcons = new List<MissionIcon>();
    public RuntimeAnimatorController enemyController;
    public RuntimeAnimatorController playerController;

    /// <summary>
    /// Whether the holster and throw prompts are drawn. It is only updated during the Layout event,
    /// so Layout and Repaint see the same controls, which IMGUI requires within one frame.
    /// </summary>
    public bool itemS = false;

    /// <summary>
    /// Open menus in opening order. The last entry is the topmost one, the only menu CheckEscape
    /// answers true for.
    /// </summary>
    public List<Component> MenuStack = new List<Component>();

    /// <summary>
    /// Also switched on in Awake when any command-line argument contains "debug", in any letter
    /// case.
    /// </summary>
    public bool DebugBuild = false;

    public Shader BlurShader;

    #region UI
    private string topText = "";
    private float topTextTimer;

    private bool drawlifelineusage;
    /// <summary>
    /// Fraction from 0 to 1 that sets the red bar width in OnGUI. lifelinetimervis is the bar's
    /// remaining visibility in seconds and also its alpha.
    /// </summary>
    private float LifelineUsage;
    private float lifelinetimervis;


    //Notification
    private bool returnwin;

    /// <summary>
    /// Applied to GUI.depth before the subtitle is drawn.
    /// </summary>
    public int subtitleDepth = -1;
    /// <summary>
    /// Slide progress of the left text from 0 to 1.25. The label's x is Screen.width minus 320
    /// times this value.
    /// </summary>
    private float leftpos = 0f;

    private float horizontal = 150f;
    private float vertical = 0f;
    /// <summary>
    /// Distance in pixels from the screen bottom to the top of the subtitle band; Subtitles
    /// overwrites it, with 185 as its default too.
    /// </summary>
    private float suby = 185.0f;
    private bool subbg = true;

    /// <summary>
    /// Rect, text and timer for the blinking override message. The timer starts at 1 and scales the
    /// alpha, and the text is cleared when the timer goes below zero.
    /// </summary>
    private Rect hudoverrideRect;
    private string hudoverridetext = "";
    private float hudoverridetimer = 1f;

    /// <summary>
    /// Objective panel state. ObjectiveTimer slides the panel in from 0 to 1, fades the text in
    /// above 1, and starts the slide-out at 20.
    /// </summary>
    private string ObjectiveTitle = null;
    private string ObjectiveText = null;
    private float ObjectiveTimer = 0f;
    #endregion

    #region GAMELOGIC
    //Enemy block stuff for death
    private List<GameObject> unabletoreactList = new List<GameObject>();
    private float nextBlock = 1f;
    public float bluntDeathThreshold = 0.1f;
    public float pointedDeathThreshold = 5.0f;
    #endregion 

    //Lists
    public List<GameObject> navblocklist = new List<GameObject>();

    public LanguageManager languageManager;
    /// <summary>
    /// Reads the debug switch, prepares the ini, binds the singleton, then falls back to components
    /// on this object for any reference left unassigned in the Inspector.
    /// </summary>
    private void Awake() {
        // Find returns the first argument whose lower-case form contains "debug", or null when
        // none does.
        string command = System.Environment.GetCommandLineArgs().ToList().Find(o => o.ToLower().Contains("debug"));
        if (command != null) {
            DebugBuild = true;
        }
        // Runs before the profile options are read a few lines below.
        GetComponent<SaveManager>().CreateIni();

        // Get first searches the scene; only when that finds nothing does this component become
        // the instance.
        if (Get == null) _instance = this;

        // Goes through Get, so it reads the profile of whichever MainGame the lookup returned.
        Get.SelectedProfile.options.GetCurrentResolution();
        if (!ExploderObjectInstance)
            ExploderObjectInstance = GetComponentInChildren<ExploderObject>();
        if (!input)
            input = GetComponentInChildren<InputManager>();
        if (!saves)
            saves = GetComponent<SaveManager>();
        if (!logger)
            logger = GetComponent<LevelLogger>();
        //Init my adjusted highlight material so it won't mess up for other highlighted objects
        highlightMatPong = new Material(highlightMaterial);

        VersionNumber = GetComponent<VersioIncrement>().VersionNumber;
        Debug.Log("VersionNumber:" + VersionNumber);
        // Guards against the serialized list being null, since OnLevelWasLoaded calls Clear on it.
        if (extinguishers == null) { extinguishers = new List<GameObject>(); }
    }

    #region MENU
    /// <summary>
    /// AddMenu ignores a component already in the stack, and RemoveMenu ignores one that is not
    /// there, so repeated calls are harmless.
    /// </summary>
    public void AddMenu(Component comp) { if (!MenuStack.Contains(comp)) { MenuStack.Add(comp); } }
    public void RemoveMenu(Component comp) { if (MenuStack.Contains(comp)) { MenuStack.Remove(comp); } }
    /// <summary>
    /// True only on the frame Escape or joystick button 7 goes down while no menu is open, so the
    /// press belongs to the game itself.
    /// </summary>
    public bool CheckMenuEscape() {
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown("joystick button 7")) {

            if (MenuStack.Count == 0) {
                return true;
            }
            return false;
        } else {
            return false;
        }
    }
    /// <summary>
    /// True only when the escape key or button goes down and comp is the topmost menu. Always false
    /// while a MainMenu exists and its state is not GAME; when no MainMenu exists the check goes
    /// ahead.
    /// </summary>
    public bool CheckEscape(Component comp, bool is_menu = false) {
        if (MainMenu.Get && MainMenu.Get.state != MainMenu.State.GAME)
            return false;

        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown("joystick button 7")) {

            if (MenuStack.Count > 0 && comp == MenuStack[MenuStack.Count - 1]) {
                return true;
            }
        }
        return false;
    }
    #endregion 

    /// <summary>
    /// Empties the registries that hold objects from the previous scene, so stale entries are not
    /// checked against the new level.
    /// </summary>
    public void OnLevelWasLoaded(int level) {
        if (level > 0) GameHasStarted = true; else GameHasStarted = false;
        extinguishers.Clear();
        Phones.Clear();
        DecalGenerator.Clear();
        dangerCarvers.Clear();
        burningLights.Clear();
    }

    /// <summary>
    /// Shows the text for 2 seconds; OnGUI uses the remaining time as alpha, so it fades during its
    /// last second.
    /// </summary>
    public void TopInformation(string text) {
        topText = text;
        topTextTimer = 2.0f;
    }

    /// <summary>
    /// Expects a fraction from 0 to 1. For example, 0.5 draws a 150-pixel red fill over the
    /// 300-pixel black bar, and the bar fades out one second after the last call.
    /// </summary>
    public void DrawLifelineTimer(float timer) {
        LifelineUsage = timer;
        lifelinetimervis = 1.0f;
    }

    //this GUI is gonna take up most of the code
    void OnGUI() {
        // OnGUI runs once per GUI event, often several times a frame, and each call lowers the
        // timers below by the frame's delta again.
        GUI.skin = MainSkin;

        #region GetText
        // The alpha is the remaining timer times a 0-to-1 ping-pong, so the text blinks while
        // fading over one unscaled second. Text longer than 100 characters drops to 16 point.
        if (HUD.Get && hudoverridetext.Length > 0) {
            hudoverridetimer -= Time.unscaledDeltaTime;

            // Copies DefaultStyle so the size and colour changes here do not alter the shared
            // style.
            GUIStyle s = Get.DefaultStyle != null ? new GUIStyle(Get.DefaultStyle) : new GUIStyle();
            if (hudoverridetext.Length > 100)
                s.fontSize = 16;
            else
                s.fontSize = 26;

            s.normal.textColor = Color.white;
            s.alignment = TextAnchor.UpperCenter;
            GUI.color = new Color(1, 1, 1, hudoverridetimer * Mathf.PingPong(Time.unscaledTime, 1f));
            GUIH.LabelShd(hudoverrideRect, hudoverridetext, s);
            GUI.color = Color.white;
            if (hudoverridetimer < 0)
                hudoverridetext = "";
        }

        if (lifelinetimervis > 0) {
            // Uses scaled time, so the bar stops fading while the time scale is 0. HUD.Get must
            // exist here because its Black and Red textures are used.
            lifelinetimervis -= Time.deltaTime;

            GUI.color = Color.white * 0.75f * lifelinetimervis;
            // The bar is 300 by 25 pixels, centred horizontally, with its bottom edge on the
            // screen's vertical centre.
            GUI.DrawTexture(new Rect(Screen.width / 2 - 150, Screen.height / 2 - 25, 300, 25), HUD.Get.Black);
            GUI.DrawTexture(new Rect(Screen.width / 2 - 150, Screen.height / 2 - 25, 300 * LifelineUsage, 25), HUD.Get.Red);
            GUILayout.BeginArea(new Rect(Screen.width / 2 - 150, Screen.height / 2 - 25, 300, 25));
            GUIStyle s = (Get.DefaultStyle != null) ? new GUIStyle(Get.DefaultStyle) : new GUIStyle();
            s.normal.textColor = Color.white;
            s.fontSize = 18;
            s.alignment = TextAnchor.MiddleCenter;
            GUIH.LabelShd("PRESS [" + Get.input.GetKey("Interact1") + "] TO USE LIFELINE", s);
            GUILayout.EndArea();
        }
        #endregion

        // Drawn before the HUD.Check test, so subtitles still appear when that check fails.
        DrawSubtitles();


        if (HUD.Check() && HUD.Get) {
            //TopInformation GUI!
            if (topTextTimer > 0f) {
                topTextTimer -= Time.deltaTime;
                // Alpha equals the remaining time, so the text is only fully opaque at the start
                // and fades over the last second.
                GUI.color = new Color(1f, 1f, 1f, topTextTimer);
                GUI.Label(new Rect(150, 0, 150, 20), topText);

                GUI.color = Color.white;
            }
            // Returning here also skips the objective panel further down whenever there is no
            // player.
            if (!Player.Get) {
                return;
            }

            #region Carrybuttons
            if (Event.current.type == EventType.Layout) {
                if (Player.Get.SelectedItem) {
                    itemS = true;
                } else {
                    itemS = false;
                }
            }

            //The CarryButtons GUI no need to check HUD.Get.HudEnabled!
            if (itemS) {
                // Prompt labels sit in a column at x 20 and their button images in a column at x
                // 150, both 250 pixels above the screen bottom.
                GUILayout.BeginArea(new Rect(20, (Screen.height - 250), 200, 75));
                GUIH.LabelShd("HOLSTER");
                if (Player.Get.ThrowingEnabled)
                    GUIH.LabelShd("THROW");

                GUILayout.EndArea();
                GUILayout.BeginArea(new Rect(150, (Screen.height - 250), 200, 75));
                Get.input.GetButtonImage("Holster");
                if (Player.Get.ThrowingEnabled)
                    Get.input.GetButtonImage("Throw");

                GUILayout.EndArea();
            }
            #endregion

            #region LeftText

            GUIStyle leftTextStyle = (Get.DefaultStyle != null) ? new GUIStyle(Get.DefaultStyle) : new GUIStyle();
            leftTextStyle.fontSize = 26;
            leftTextStyle.normal.textColor = Color.white;
            leftTextStyle.normal.background = null;
            // leftpos 0 puts the label just off the right edge, 1 puts it at width minus 320, and
            // 1.25 at width minus 400.
            if (leftTexts != null) GUI.Label(new Rect(Screen.width - 320 * leftpos, 120, 300, 30), leftTexts, leftTextStyle);

            #endregion

            // In the editor with Steam available, the persona name is shown. In any build where
            // Steam is unavailable, a "NotWorking" label is shown instead.
            if (Steamworks.SteamInterface != null) {
                if (Application.isEditor && Steamworks.SteamInterface.IsAvailable) {
                    GUI.Label(new Rect(0, Screen.height - 50, 300, 30), "Steam: Working " + Steamworks.SteamInterface.Friends.GetPersonaName());
                } else if (!Steamworks.SteamInterface.IsAvailable) {
                    GUI.Label(new Rect(0, Screen.height - 20, 200, 20), "Steam: NotWorking", leftTextStyle);

                }
            }
        }

        #region Objectives
        // The objective timer keeps advancing here even when HUD.Check fails; only the drawing is
        // skipped.
        if (ObjectiveTitle != null && ObjectiveText != null && HUD.Get) {
            GUIStyle s = (Get.DefaultStyle != null) ? new GUIStyle(Get.DefaultStyle) : new GUIStyle();

            s.normal.background = HUD.Get.RTopBg;
            GUI.color = new Color(1, 1, 1, Mathf.Clamp01(ObjectiveTimer));

            if (HUD.Check()) {
                // x is Screen.width minus Lerp(0, 512, ObjectiveTimer). Timer 0 keeps the 512-wide
                // window off screen, and 1 or more shows it fully, because Lerp clamps its factor.
                GUI.Window(291, new Rect(Screen.width - Mathf.Lerp(0, 512, ObjectiveTimer), 20, 512, 334), MissionUpdate, "", s);
                GUI.BringWindowToBack(291);

                // The notify icon swings ±10 degrees around a pivot near the top right. The second
                // call rotates back by the same angle so later GUI is not rotated.
                if (ObjectiveTimer > 1 && !Get.CutsceneRunning) {
                    GUI.depth = 0;
                    GUIUtility.RotateAroundPivot(Mathf.Sin(Time.time * 2) * 10, new Vector2(Screen.width - 50, 70));
                    GUI.DrawTexture(new Rect(Screen.width - 90, 25, 75, 75), HUD.Get.Notify);
                    GUIUtility.RotateAroundPivot(-Mathf.Sin(Time.time * 2) * 10, new Vector2(Screen.width - 50, 70));
                }
            }
            // While returning, the timer falls from 1 to below 0, sliding the panel out; then the
            // texts are cleared and the state reset.
            if (returnwin) {
                ObjectiveTimer -= Time.deltaTime;
                if (ObjectiveTimer < 0) {
                    ObjectiveTitle = null;
                    ObjectiveText = null;
                    GUI.color = Color.white;

                    ObjectiveTimer = 0f;

                    returnwin = false;
                }
            } else {
                ObjectiveTimer += Time.deltaTime;
            }
            // After the timer climbs past 20, the return phase starts at 1, so the slide-out
            // begins from the fully shown position.
            if (ObjectiveTimer > 20f) {
                returnwin = true;
                ObjectiveTimer = 1.0f;
            }
        }
        #endregion

    }

    /// <summary>
    /// Draws in two phases. In the reveal phase removeTimer grows by 100 per unscaled second and
    /// the alpha is removeTimer divided by the text length; a 30-character line reaches 29 after
    /// about 0.29 s. In the hold phase subtitleTextTimer counts down, with alpha clamped to it, so
    /// the line fades during its last second. MainMenu.Get must exist whenever text and HUD are
    /// present.
    /// </summary>
    void DrawSubtitles()
    {
        if (subtitleText != null && Get && HUD.Get)
        {
            if (MainMenu.Get.state == MainMenu.State.GAME || MainMenu.Get.state == MainMenu.State.LOADING || MainMenu.Get.state == MainMenu.State.INTRO)
            {
                GUIStyle s = (Get.DefaultStyle != null) ? new GUIStyle(Get.DefaultStyle) : new GUIStyle();
                s.wordWrap = true;
                s.alignment = TextAnchor.MiddleCenter;
                s.normal.textColor = Color.white;
                GUI.depth = subtitleDepth;

                // Reaching Length-1 switches to the hold phase and pins removeTimer there. An
                // empty string has Length-1 equal to -1, so it goes straight to holding.
                if (removeTimer >= subtitleText.Length - 1)
                {
                    removeTimer = subtitleText.Length - 1;
                    GUI.color = new Color(1, 1, 1, 0.5f * Mathf.Clamp01(subtitleTextTimer));
                    if (subbg) GUI.DrawTexture(new Rect(0, Screen.height - suby, Screen.width, 100), HUD.Get.SubBg);

                    GUI.color = new Color(1, 1, 1, 1 * Mathf.Clamp01(subtitleTextTimer));

                    GUI.Label(new Rect(100, Screen.height - suby, Screen.width - 200, 100), subtitleText.ToUpper(), s);

                    subtitleTextTimer -= Time.unscaledDeltaTime;
                    if (subtitleTextTimer < 0)
                    {
                        subtitleText = null;
                        // Resetting removeTimer lets the next subtitle start its reveal from zero.
                        removeTimer = 0f;
                    }
                }
                else
                {
                    removeTimer += Time.unscaledDeltaTime * 100f;
                    GUI.color = new Color(1, 1, 1, 0.5f * (removeTimer / subtitleText.Length));
                    if (subbg)
                        GUI.DrawTexture(new Rect(0, Screen.height - suby, Screen.width, 100), HUD.Get.SubBg);

                    GUI.color = new Color(1, 1, 1, 1 * (removeTimer / subtitleText.Length));
                    if ((int)removeTimer < subtitleText.Length)
                        GUI.Label(new Rect(100, Screen.height - suby, Screen.width - 200, 100), subtitleText.ToUpper(), s);
                }
            }
        }

    }

    /// <summary>
    /// Deactivates every registered cloth object, skipping entries that are null or destroyed;
    /// EnableCloth below reverses it.
    /// </summary>
    public void DisableCloth() {
        if (Cloths.Count > 0) {
            foreach (InteractiveCloth ic in Cloths) {
                if (ic != null) {
                    ic.gameObject.SetActive(false);
                }
            }
        }
    }

    public void EnableCloth() {
        if (Cloths.Count > 0) {
            foreach (InteractiveCloth ic in Cloths) {
                if (ic != null) {
                    ic.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Skipped only when a HUD exists and HUD.Check fails; with no HUD at all the icon still spawns
    /// half a unit above pos.
    /// </summary>
    public void SpawnBillboard(Vector3 pos) {
        if (HUD.Get && !HUD.Check())
            return;
        Instantiate(loneDetectionIcon, pos + Vector3.up * 0.5f, Quaternion.identity);
    }

    /// <summary>
    /// Tells enemies within range on the EnemyBase layer about a death at trans. Enemies that are
    /// dead, panicking or incapacitated, or that already list trans in their panic list, are
    /// skipped.
    /// </summary>
    public void Death(Transform trans, float range = 5, bool showlogo = false) {
        Vector3 pos = trans.position;
        LayerMask mask = 1 << LayerMask.NameToLayer("EnemyBase");
        // Only colliders whose own transform carries an EnemyScript count, so an enemy's other
        // colliders on this layer are ignored.
        Collider[] cols = Physics.OverlapSphere(pos, range, mask);
        foreach (Collider ent in cols) {
            EnemyScript es = ent.transform.GetComponent<EnemyScript>();
            if (es) {
                if (es.state == EnemyScript.State.Dead || es.state == EnemyScript.State.Panic || es.state == EnemyScript.State.Incapacitated) continue;

                Debug.Log("Death detected in " + es.name);
                Debug.DrawLine(pos, es.head.position, Color.red);

                if (es.MyPanicList.Contains(trans.gameObject)) continue;

                // Compares the signed height difference. A death more than 2 units above the
                // enemy only raises panic and leaves the enemy unable to react. Below this, the
                // enemy handles the death normally.
                if (trans.position.y - es.transform.position.y > 2f) {
                    Debug.Log("Death detected  too high ");
                    es.SetPanicValue(5);
                    unabletoreactList.Add(es.gameObject);
                } else {
                    es.Death(trans);
                }
            }
        }
    }
    /// <summary>
    /// Reacts to the death of es for other enemies within range, excluding es itself. A witness
    /// more than 2 units below the body only gains panic and is listed as unable to react; the
    /// others get a MurderCheck message carrying es.
    /// </summary>
    public void EnemyDeath(EnemyScript es, float range = 7.5f) {
        LayerMask mask = 1 << LayerMask.NameToLayer("EnemyBase");
        Collider[] cols = Physics.OverlapSphere(es.transform.position, range, mask);
        foreach (Collider ent in cols) {
            EnemyScript other = ent.transform.GetComponent<EnemyScript>();
            if (other) {
                if (other.state == EnemyScript.State.Dead || other == es || other.state == EnemyScript.State.Panic || other.state == EnemyScript.State.Incapacitated) continue;
                if (other.MyPanicList.Contains(es.gameObject)) continue;

                if (es.transform.position.y - other.transform.position.y > 2f) {
                    unabletoreactList.Add(other.gameObject);
                    other.SetPanicValue(5);
                    continue;
                } else {

                    Debug.DrawLine(es.transform.position, other.head.position, Color.red);
                    other.SendMessage("MurderCheck", es, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
    /// <summary>
    /// Sends "Supernatural" with the position to each enemy in range that is not dead, not
    /// panicking and not in one of its busy states.
    /// </summary>
    public void Supernatural(Vector3 pos, float range = 5, bool showlogo = false) {
        LayerMask mask = 1 << LayerMask.NameToLayer("EnemyBase");
        Collider[] cols = Physics.OverlapSphere(pos, range, mask);
        foreach (Collider ent in cols) {
            EnemyScript es = ent.transform.GetComponent<EnemyScript>();
            if (es) {
                if (es.state == EnemyScript.State.Dead || es.state == EnemyScript.State.Panic || es.BusyStates()) continue;
                Debug.DrawLine(pos, es.head.position, Color.red);
                es.SendMessage("Supernatural", pos, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Unlike the methods above, applies no state filter; only enemies that already list trans in
    /// their panic list are skipped. The sphere is centred on the collider bounds when trans has a
    /// collider, otherwise on its pivot.
    /// </summary>
    public void DangerCheck(Transform trans, float range = 5) {
        LayerMask mask = 1 << LayerMask.NameToLayer("EnemyBase");
        Collider[] cols;
        if (trans.collider) {
            cols = Physics.OverlapSphere(trans.collider.bounds.center, range, mask);
        } else {
            cols = Physics.OverlapSphere(trans.position, range, mask);
        }
        foreach (Collider ent in cols) {
            EnemyScript es = ent.transform.GetComponent<EnemyScript>();
            if (es) {
                if (es.MyPanicList.Contains(trans.gameObject)) continue;
                es.SendMessage("Danger", trans, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Returns target unchanged if it already has an obstacle. Returns null, creating nothing, when
    /// any enemy stands within 2 units. Otherwise returns a new carving obstacle 4 units tall whose
    /// radius is half the given radius.
    /// </summary>
    public Transform SetNavBlock(Transform target, float radius, float destroyTime) {
        if (target.GetComponent<NavMeshObstacle>()) {
            return target;
        }
        LayerMask mask = 1 << LayerMask.NameToLayer("EnemyBase");
        Collider[] cols = Physics.OverlapSphere(target.position, 2f, mask);
        foreach (Collider ent in cols) {
            EnemyScript es = ent.transform.GetComponent<EnemyScript>();
            if (es) return null;
        }
        GameObject obj = new GameObject("NAVBLOCK");
        obj.transform.position = target.position;
        // For any positive destroyTime, the added Destroy component gets a timer of 7.
        if (destroyTime > 0) {
            Destroy dest = obj.gameObject.AddComponent<Destroy>();
            dest.timer = 7f;
        }
        NavMeshObstacle nav = obj.gameObject.AddComponent<NavMeshObstacle>();
        nav.carvingMoveThreshold = 2f;
        nav.carving = true;
        nav.radius = radius * 0.5f;
        nav.height = 4f;

        // Counting the add below, the list never exceeds six: at six entries the oldest is
        // destroyed and removed before the new one is added.
        if (navblocklist.Count > 5) {
            Destroy(navblocklist[0]);
            navblocklist.RemoveAt(0);
        }

        navblocklist.Add(obj);
        return obj.transform;

    }

    public void ShowUI() {
        HUD.Get.HudEnabled = true;
    }

    #region PickupChooseAction
    /// <summary>
    /// This is the place where everthing that comes out of a focus item is decided about.
    /// </summary>
    /// <param name="prop"></param>
    /// <param name="item"></param>
    /// <param name="user"></param>
    /// <param name="mark"></param>
    /// <returns>if failed returns FALSE</returns>
    public bool ChooseAction(ItemProperty prop, Item item, Transform user, bool mark = false)
    {
        // Marked done before any check, so the property counts as done even when the call is
        // rejected or skipped.
        prop.done = true;
        // When the item's results are already running, nothing happens, yet the method still
        // returns true.
        if (!item.ResultsRunning)
        {

            // A restricted item used while the player is detected gives error feedback and returns
            // false without setting ResultsRunning, so it can be tried again.
            if (prop.type != Item.PropertyType.Restricted && item.RestrictedCheck(prop) && Player.Get.Detected)
            {
                Audio.Get.HudSound(Audio.Get.HudSnd_Incorrect);
                Get.WorldText("RESTRICTED ITEM!", item.transform.position, 3f, 2f, Color.red);
                return false;
            }

            // Set before any effect, so another call for this item does nothing until the flag is
            // cleared.
            item.ResultsRunning = true;

            if (prop.type == Item.PropertyType.Pickup)
            {
                // The item attaches to the right lower arm bone of the mind-controlled body when
                // that body is the user, or of the player when the player is; any other user picks
                // nothing up here.
                if (Player.Get.mindControlled && Player.Get.mindControlled.transform == user.transform)
                {
                    item.PickUp(Player.Get.mindControlled.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightLowerArm));
                    Debug.Log("Mindcontrol pickup");
                }
                else if (user == Player.Get.transform)
                {
                    item.PickUp(Player.Get.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightLowerArm));
                }
            }

            if (Player.Get.MindContrlling && prop.type == Item.PropertyType.Breakable && user.transform == Player.Get.mindControlled.transform) {
                Achievements.Get.SetStat("ACH_MCBREAK", 1.0f, item.hash);
            }

            // An electrified held item is attached to any conductive target the action is used on.
            if (Player.Get && Player.Get.SelectedItem && Player.Get.SelectedItem.GetComponent<Item>().type == Item.ItemType.Electrified && item.CheckType(Item.PropertyType.Conductive)) {
                Player.Get.SelectedItem.GetComponent<Item>().Attach(item.transform);
            }



            // Marked used unless the user's root has an EnemyScript. The USE label's size equals
            // the player's distance to the item, so at 4 units it gets a character size of 0.1 and
            // stays readable far away.
            if (prop.type == Item.PropertyType.Usable || prop.type == Item.PropertyType.UsableWith)
            {
                if (!user || !user.transform.root.GetComponent<EnemyScript>()) {
                    item.MarkUsed();
                }
            if (!user || user == Player.Get.transform) {
                    Get.WorldText("USE", item.transform.position + Vector3.up * 0.5f, 2f, Vector3.Distance(Player.Get.transform.position, item.transform.position));
                }
                if (user == Player.Get.transform) 
                {
                    Audio.Get.HudSound(Audio.Get.HudSnd_Use);
                    Player.Get.UseAnim (item.transform.position);
                }

				if (prop.type == Item.PropertyType.UsableWith) {
					Audio.Get.HudSound (Audio.Get.HudSnd_Correct);
					if (user == Player.Get.transform && (Player.Get.SelectedItem) && !item.attachToObject) {
						Get.LeftText (Player.Get.SelectedItem.GetComponent<Item> ().itemName.ToUpper () + " USED TO \n" + item.itemName.ToUpper ());
						// value02 set means the held item is consumed: deactivated and deselected.
						if (prop.value02 == true) {
							Player.Get.SelectedItem.gameObject.SetActive (false);
							Player.Get.SelectedItem = null;
						}
					}
				}

                if (Player.Get.MindContrlling) {
                    Achievements.Get.SetStat("ACH_MCUSE", 1.0f, item.hash);
                }
            }

            // The Open/Close hotkey: doors open and close relative to the player, even when
            // another user triggered the action.
            if (prop.type == Item.PropertyType.Door)
            {
                item.OpenClose(Player.Get.transform);
            }

            if (prop.type == Item.PropertyType.Drag)
            {
                if (Player.Get.MindContrlling)
                {
                    item.Drag(Player.Get.mindControlled.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightLowerArm));
                }
                else {
                    item.Drag(Player.Get.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightLowerArm));
                }
            }

            item.showIndi = false;

            // Started last, after the immediate effects, with the same user and mark arguments.
            StartCoroutine(ResultRoutine(prop, item, user, mark));
        }
        return true;
    }
    #endregion

    #region Subtitles

    /// <summary>
    /// Does nothing when the profile turns subtitles off. The hold time uses integer division, so
    /// 10 and 11 characters both give 3+3 = 6 seconds. text must not be null, since its Length is
    /// read.
    /// </summary>
    public void Subtitles(string text, float y = 185, bool bg = true)
    {
        if (Get && !Get.SelectedProfile.options.a_subtitles) return;
        Debug.Log("Subtitles:" + text);
        subtitleText = text;
        subtitleTextTimer = text.Length/3 + 3;
        suby = y; subbg = bg;
    }
    #endregion
    /// <summary>
    /// The two shortest overloads use magenta at size 1, the four-argument one white. Only the
    /// six-argument one checks the HUD first, but the routine checks HUD.Check again itself.
    /// </summary>
    public void WorldText(string txt, Vector3 pos)
    {
        StartCoroutine(WorldTextRoutine(txt, pos, 3f, 1f, Color.magenta, 0f));
    }
    public void WorldText(string txt, Vector3 pos, float time)
    {
        StartCoroutine(WorldTextRoutine(txt, pos, time, 1f, Color.magenta, 0f));
    }
    public void WorldText(string txt, Vector3 pos, float time, float size)
    {
        StartCoroutine(WorldTextRoutine(txt, pos, time, size, Color.white, 0f));
    }
    public void WorldText(string txt, Vector3 pos, float time, float size, Color textColor)
    {
        StartCoroutine(WorldTextRoutine(txt, pos, time, size, textColor, 0f));
    }

    public void WorldText(string txt, Vector3 pos, float time, float size, Color textColor, float delay)
    {
        if (HUD.Get && HUD.Check())
            StartCoroutine(WorldTextRoutine(txt, pos, time, size, textColor, delay));
    }

    /// <summary>
    /// The text rises one unit over time seconds. Subtracting white each frame lowers alpha as well
    /// as RGB, so full alpha reaches zero at half the time. For example, with time 2 it is
    /// invisible after 1 s and destroyed at 2 s, meanwhile turning to face the camera on the
    /// horizontal plane only.
    /// </summary>
    IEnumerator WorldTextRoutine(string txt, Vector3 pos, float time, float size, Color textColor, float delay = 0)
    {
        if (!HUD.Check())
        {
            yield break;
        }
        yield return new WaitForSeconds(delay);
        GameObject ob = Instantiate(Get.WorldTextObj) as GameObject;
        ob.layer = 0;
        TextMesh txtMsh = ob.GetComponent<TextMesh>();
        txtMsh.fontSize = 36;
        txtMsh.characterSize = 0.025f * size;
        txtMsh.color = textColor;
        // Removes the LensFlare from this copy only, leaving the prefab as it is.
        Destroy(ob.GetComponent<LensFlare>());
        txtMsh.text = txt;
        ob.transform.position = pos;

        float timer = 0f;
        ob.transform.rotation = Quaternion.LookRotation(ob.transform.position - Camera.main.transform.position);

        // Checking ob ends the loop if the text object is destroyed elsewhere before its time is
        // up.
        while (timer < time && ob)
        {
            timer += Time.deltaTime;
            ob.transform.position += Vector3.up * (Time.deltaTime / time);
            txtMsh.color -= Color.white * (Time.deltaTime / (time / 2));
            Quaternion rotation = Quaternion.LookRotation(ob.transform.position -
                          new Vector3(Camera.main.transform.position.x, ob.transform.position.y, Camera.main.transform.position.z));
            ob.transform.rotation = Quaternion.Slerp(ob.transform.rotation, rotation, Time.deltaTime);
            yield return null;
        }
        Destroy(ob);
        yield return new WaitForSeconds(0);
    }

    #region Lefttext
    public void LeftText(string text)
    {
        // Both calls use the method name, so the stop matches the earlier run and a new text
        // restarts the slide from zero.
        StopCoroutine("LeftTextRoutine");
        StartCoroutine("LeftTextRoutine", text);
    }
    #endregion

    #region Hudoverride
    /// <summary>
    /// The one-argument overload below centres a 600 by 400 rect on the screen; both restart the
    /// one-second blink.
    /// </summary>
    public void HUDoverrideText(string text, Rect rect)
    {
        hudoverrideRect = rect;
        hudoverridetext = text;
        hudoverridetimer = 1.0f;
    }
    public void HUDoverrideText(string text)
    {
        hudoverrideRect = new Rect(Screen.width / 2 - 300, Screen.height / 2 - 200, 600, 400);
        hudoverridetext = text;
        hudoverridetimer = 1.0f;
    }
    #endregion
    /// <summary>
    /// Slides in at 1.5 per second up to 1.25 (about 0.83 s), holds 1 s, slides out at 1 per second
    /// (about 1.25 s), then hides the text.
    /// </summary>
    IEnumerator LeftTextRoutine(string text)
    {
        leftTexts = text;
        leftpos = 0f;
        while (leftpos < 1.25f)
        {
            leftpos += Time.deltaTime * 1.5f;
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        while (leftpos > 0)
        {
            leftpos -= Time.deltaTime;
            yield return null;
        }
        leftTexts = null;
    }

    public void UpdateObjective(string title, string text)
    {
        ObjectiveTitle = title;
        ObjectiveText = text;
        // If the panel is already showing text (timer above 1), it snaps back to 1 so the new text
        // fades in without sliding again; otherwise the slide-in starts from 0.
        if (ObjectiveTimer > 1) ObjectiveTimer = 1; else ObjectiveTimer = 0;
    }

    /// <summary>
    /// Window body for the objective panel. GUI.color is clear until the timer reaches 1, so
    /// nothing shows while sliding in. The text alpha is the timer minus 1, so it fades in over the
    /// following second.
    /// </summary>
    void MissionUpdate(int WindowID)
    {
        if (ObjectiveTimer < 1) GUI.color = Color.clear;
        GUIStyle s = (Get.DefaultStyle != null) ? new GUIStyle(Get.DefaultStyle) : new GUIStyle();
        s.wordWrap = true;
        s.alignment = TextAnchor.UpperRight;
        s.normal.textColor = new Color(1, 1, 1, Mathf.Clamp01(ObjectiveTimer - 1));
        s.fontSize = 28;
        s.padding = new RectOffset(20, 20, 10, 0);
        s.alignment = TextAnchor.MiddleCenter;
        GUIH.LabelShd("OBJECTIVE UPDATE:", s);
        s.fontSize = 18;
        s.padding = new RectOffset(20, 20, 60, 0);
        s.alignment = TextAnchor.MiddleCenter;
        GUIH.LabelShd(ObjectiveTitle, s);
        s.padding = new RectOffset(20, 20, 20, 0);
        s.alignment = TextAnchor.UpperRight;
        s.fontSize = 16;
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal(s, GUILayout.Width(500));
        GUIH.LabelShd(ObjectiveText, s);
        GUILayout.EndHorizontal();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Every active phone whose CheckNumber accepts the number sets the result and the phone
    /// achievement. Numeric easter entries come next, and the first one with replies returns true
    /// at once.
    /// </summary>
    public bool Dial(int number)
    {
        bool ret = false;
        Debug.Log("Dialing: " + number);
        foreach (Item p in Phones)
        {
            if (p != null && p.gameObject.activeSelf && p.CheckNumber(number))
            {
                ret = true;
                Achievements.Get.SetAchievement("ACH_PHONE");
            }
        }
        foreach (PhoneAnswer answer in EasterAnswers)
        {
            int answerNumber = 0;
            if (int.TryParse(answer.number, out answerNumber))
            {
                Debug.Log(answerNumber + " vs " + number);
                if (answerNumber == number && answer.reply.Count > 0)
                {
                    // The float range is rounded, so with 3 replies it picks 0, 1 or 2. Reply 0
                    // unlocks one achievement and any other reply the other.
                    int rnd = Mathf.RoundToInt(UnityEngine.Random.Range(0f, answer.reply.Count - 1));
                    VoiceLine line = answer.reply[rnd];
                    StartCoroutine(EasterEgger(line, 10f));
                    if (rnd == 0)
                        Achievements.Get.SetAchievement("ACH_MARLA");
                    else
                        Achievements.Get.SetAchievement("ACH_TED");
                    return true;
                }
            }
        }

        return ret;
    }
    /// <summary>
    /// Waits delay seconds, then shows the reply's subtitle and plays its clip at the profile's
    /// voice volume.
    /// </summary>
    public IEnumerator EasterEgger(VoiceLine answer, float delay)
    {
        yield return new WaitForSeconds(delay);
        Get.Subtitles(answer.subtitle);
        Audio.Get.HudSound(answer.clip, Get.SelectedProfile.options.a_voicevolume);
    }

    public void MarkPosition(Vector3 pos, Color col)
    {
    }

    /// <summary>
    /// Moves the shared exploder to pos and fires it with whatever Radius it currently has;
    /// ExplodeObject sets that radius to 1.
    /// </summary>
    public void Explode(Vector3 pos, float radius, bool gore)
    {
        ExploderObjectInstance.transform.position = pos;
        ExploderObjectInstance.Explode();
        // The effect spawns at pos. radius and gore are unused.
        Instantiate(Get.ExplosionEffect, pos, Quaternion.identity);
    }

    /// <summary>
    /// Activates the shared exploder, centres it on the target's centroid with radius 1, and spawns
    /// the effect at the target's pivot rather than its centroid.
    /// </summary>
    public void ExplodeObject(GameObject target)
    {
        ExploderUtils.SetActive(ExploderObjectInstance.gameObject, true);
        ExploderObjectInstance.transform.position = ExploderUtils.GetCentroid(target);
        ExploderObjectInstance.Radius = 1f;
        ExploderObjectInstance.Explode();
        Instantiate(Get.ExplosionEffect, target.transform.position, Quaternion.identity);
    }

    public void ExplodeObject(GameObject target, bool explosionEffect)
    {
        ExploderUtils.SetActive(ExploderObjectInstance.gameObject, true);
        ExploderObjectInstance.transform.position = ExploderUtils.GetCentroid(target);
        ExploderObjectInstance.Radius = 1f;
        ExploderObjectInstance.Explode();
        if (explosionEffect)
        {
            Instantiate(Get.ExplosionEffect, target.transform.position, Quaternion.identity);
        }
    }
    #region BurnLight Distance BUG
    /// <summary>
    /// Registers root and returns true only if every registered light lies farther than dist from
    /// it. A closer light, a null entry or a null root with a non-empty list returns false.
    /// </summary>
    public bool AddBurnLight(Transform root, float dist){
        foreach(Transform t in burningLights) {
            if(!t || !root){
                return false;
            }
            if(Vector3.Distance(t.position, root.position) > dist){
                
            } else {
                return false;
            }
        }
        burningLights.Add(root);
        return true;
    }
    #endregion 

    #region ChangeMaterial (TEXTURES)
    /// <summary>
    /// Renderer.materials hands back this renderer's own material instances, so the texture change
    /// affects only this renderer.
    /// </summary>
    public void ChangeMaterials(SkinnedMeshRenderer renderer, Texture texture, float time = 1){
        StartCoroutine( AddTexture( texture, renderer.materials, time ) );
    }
    #endregion

    #region DeathMaterials (Effects)
    /// <summary>
    /// Activates the object, fills its material slots with mat and lowers "_Strength" from 1 at
    /// speed per second, then sets endvalue at the end. For example, speed 2 gives about half a
    /// second.
    /// </summary>
    public void DeathMaterials(GameObject Burned, Material mat, float speed, float endvalue = 0){
        StartCoroutine( BurnBodySeq( Burned, mat, speed, endvalue ) );
    }
    IEnumerator BurnBodySeq(GameObject Burned, Material mat, float speed, float endvalue){
        Burned.SetActive(true);
        Burned.GetComponent<SkinnedMeshRenderer>().updateWhenOffscreen = true;
        // Every one of the nine slots references the same mat, so each SetFloat in the loops
        // changes all slots at once.
        Material[] materials = new Material[9];
        for(int i = materials.Length-1; i >= 0; --i){
            materials [i] = mat;
            materials [i].color = Color.black;
            materials [i].SetFloat ("_Strength", 1);
        }   
        Burned.renderer.materials = materials;
        float aTimer = 1;
        while(aTimer > 0){
            aTimer -= Time.deltaTime * speed;
            for (int i = materials.Length - 1; i >= 0; --i) {
                // Writes stop once the timer is at or below endvalue, so the value never drops
                // under endvalue before the final assignment.
                if (aTimer > endvalue)
                    materials [i].SetFloat ("_Strength", aTimer);
            }
            yield return null;
        }
        for (int i = materials.Length - 1; i >= 0; --i) {
            materials [i].SetFloat ("_Strength", endvalue);
        }
    }
    #endregion

    #region TexturesAdd(bloodysplash)
    /// <summary>
    /// Starts one ChangeMat per material, one frame apart, then waits half a second.
    /// </summary>
    IEnumerator AddTexture(Texture texture, Material[] mats, float time){
        Debug.Log("Adding textures to materials");
        foreach(Material mat in mats){
            StartCoroutine( ChangeMat( mat, texture, time ) );
            yield return null;
        }
        yield return new WaitForSeconds(0.5f  );
    }

    /// <summary>
    /// Raises "_ExtraStrength" from its current value to at least 1 over time seconds, so with time
    /// 2 starting from 0 it takes about 2 s. Materials without that property are left alone.
    /// </summary>
    IEnumerator ChangeMat(Material mat, Texture texture, float time){
        if( mat.HasProperty ("_ExtraStrength") ){
            while( mat.GetFloat ("_ExtraStrength") < 1){
                mat.SetTexture ("_Extra", texture);
                mat.SetFloat ("_ExtraStrength", mat.GetFloat ("_ExtraStrength") + Time.deltaTime/time);
                yield return null;
            }
        }
        yield return new WaitForSeconds(0.5f);
    }
    #endregion

    public void RemoveBurnLight(Transform t)
    {
        burningLights.Remove(t);
    }

    /// <summary>
    /// Returns true when no other registered fire lies within dist in the XZ plane, and keeps the
    /// list in line: allowed fires are added, conflicting ones removed. For example, fires at
    /// (0,0,0) and (3,10,0) are 3 apart, which is under 5, so false.
    /// </summary>
    public bool CheckCarver(Fire fire, float dist = 5)
    {
        bool check = true;
        foreach (Fire f in dangerCarvers)
        {
            if (!fire)
            {
                return false;
            }
            if (f == fire) { } else if (Vector2.Distance(Extend.xz(f.transform.position), Extend.xz(fire.transform.position)) < dist)
            {
                check = false;
                break;
            }
        }
        bool con = dangerCarvers.Contains(fire);
        if (!check && con)
        {
            dangerCarvers.Remove(fire);
        }
        else if (check && !con)
        {
            dangerCarvers.Add(fire);
        }
        return check;
    }

    void OnCracked()
    {
        Debug.Log("Cracked");
    }

    void ExplodeAfterCrack()
    {
    }

    /// <summary>
    /// Applies the state 0.1 s later, skipped if the object was destroyed in the meantime.
    /// </summary>
    public void SetDelayedActive(GameObject obj, bool status)
    {
        StartCoroutine(DelayedActive(obj, status));
    }

    IEnumerator DelayedActive(GameObject obj, bool status)
    {
        yield return new WaitForSeconds(0.1f);
        if (obj)
        {
            obj.SetActive(status);
        }
    }

    /// <summary>
    /// Rebinds the singleton whenever it has been cleared and caches the LanguageManager. In the
    /// editor, F9 toggles the Steam debug view and the cursor with it.
    /// </summary>
    void Update()
    {
        if (_instance == null) _instance = this;
        if (languageManager == null) languageManager = LanguageManager.Instance;

        if (Application.isEditor && Input.GetKeyDown(KeyCode.F9))
        {
            GetComponent<Steamworks>().SteamDebugVisible = ! GetComponent<Steamworks>().SteamDebugVisible;
            Cursor.Get.Toggle(GetComponent<Steamworks>().SteamDebugVisible);
        }
    }
}
