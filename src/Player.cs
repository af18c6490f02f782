/*
 * Runs the player character as a scene-wide singleton: Awake publishes the instance through
 * Player.Get, and other code reads and changes its public health, mana, lifelines, outfit,
 * targeting and detection fields. Update handles stuck recovery, decays the seen and heard
 * counters, measures distances to the current targets and expires the combat and kill-combo
 * timers, while OnGUI draws screen text, target markers, health and experience bars and the
 * detection meter from that same state. Most damage goes through SetHealth, which starts ragdoll
 * and GameOver once health falls below zero, and GameOver reloads the last save after a delay.
 * SavePlayer and LoadPlayer copy state to and from a PlayerData object, and coroutines run the
 * timed effects such as shields, knockback, climbing, lifeline loss and slow motion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Nothing in this class sets Combat, but once something else does, Update counts combatTimer
    /// and switches back to Normal after more than 3 seconds.
    /// </summary>
    public Player.State pState = Player.State.Normal;

    public enum CLOTHES
    {
        NORMAL,
        MENTAL
    }

    public enum State
    {
        Combat,
        Normal
    }

    /// <summary>
    /// This starting value does not last: Start, and later LoadPlayer, call ChangeClothes, which
    /// rewrites the field from the level name.
    /// </summary>
    public CLOTHES clothes = CLOTHES.MENTAL;
    /// <summary>
    /// Returns the static instance set in Awake. Update restores it if it became null and OnDestroy
    /// clears it, so it is null before any Player has woken and after the player is destroyed.
    /// </summary>
    public static Player Get {
        get {
            return _instance;
        }
    }

    public bool CinematicZoom { get; set; }

    [HideInInspector]
    public Vector3 target;
    static Player _instance = null;
    public bool TargetBehindGlass = false;

    /// <summary>
    /// TargetObject gets the pulsing marker in drawHighlight. TargetedObject is the one whose
    /// distance, colored marker and info window are shown, and it is also the object Climb uses.
    /// </summary>
    public Transform TargetObject;
    public Transform TargetedObject;

    [HideInInspector]
    public Transform SelectedItem;
    [HideInInspector]
    public Transform DraggedItem;
    /// <summary>
    /// Health runs on a 0 to 100 scale. SetHealth clamps values above 100, and the bar in
    /// LevelsAndLifelines is 1.5 pixels per point, so 100 fills the 150-pixel track.
    /// </summary>
    public float Health = 100;
    public float Mana = 90f;
    public float PowerLevel = 150;
    [HideInInspector]
    public Transform Rotator;
    [HideInInspector]
    public PlayerSkills pSkills;
    [HideInInspector]
    public float TargetedObjectDist;
    [HideInInspector]
    public float TargetObjectDist;
    [HideInInspector]
    public Transform Head;
    public Transform LevelUpEffect, RespawnSmoke;
    public AudioSource asource;
    public AudioClip snd_MurderDeath;
    public AudioClip snd_Detection;
    public Vector3 startPos;


    /// <summary>
    /// Awake stores the truncated squared distance of the spawn point from the world origin:
    /// spawning at (3, 0, 4) gives 25.
    /// </summary>
    private int id;
    public Transform Tricycle { get; set; }
    public bool mLook = true;
    public bool ThrowingEnabled = true;

    /// <summary>
    /// Overwrites the fields of the shared data object in place and returns nothing. Rotation is
    /// stored as the four raw quaternion components, and exit is cleared so LoadPlayer will put the
    /// player back at this pose.
    /// </summary>
    public void SavePlayer()
    {
        Debug.Log("Saved Player");
        data.exit = false;
        data.x = transform.position.x;
        data.y = transform.position.y;
        data.z = transform.position.z;
        data.qx = transform.rotation.x;
        data.qy = transform.rotation.y;
        data.qz = transform.rotation.z;
        data.qw = transform.rotation.w;
        data.LifeLines = Lifelines;
        data.Health = Health;
        data.Mana = Mana;
        // Experience is read through the PlayerSkills singleton rather than the pSkills field.
        // LoadPlayer writes it back the same way.
        data.Exp = PlayerSkills.Get.experience;
        data.cloth = clothes;
        data.FoundCycle = FoundCycle;
    }

    /// <summary>
    /// The start flag is for a fresh scene load: only then, and only if the tricycle had been
    /// found, does the method make sure a Tricycle exists near the player.
    /// </summary>
    public void LoadPlayer(PlayerData d, bool start = false)
    {
        // When exit is set, the player keeps its current scene pose, but the stats and outfit
        // below are still restored.
        if (!d.exit)
        {
            transform.position = new Vector3(d.x, d.y, d.z);
            transform.rotation = new Quaternion(d.qx, d.qy, d.qz, d.qw);
        }
        Lifelines = d.LifeLines;
        PlayerSkills.Get.experience = d.Exp;
        Health = d.Health;
        Mana = d.Mana;
        clothes = d.cloth;
        // CheckCloth runs right after this switch and calls ChangeClothes again from the level
        // name, so the outfit and clothes value that remain are the ones the level rule picks, not
        // the saved one.
        switch (clothes)
        {
            case CLOTHES.MENTAL: ChangeClothes("mental"); break;
            case CLOTHES.NORMAL: ChangeClothes("normal"); break;
        }
        CheckCloth();
        FoundCycle = d.FoundCycle;
        if (FoundCycle && start)
        {
            // Spawns a tricycle only when none is present, which keeps repeated loads from
            // creating duplicates.
            Tricycle tricy = (Tricycle)FindObjectOfType(typeof(Tricycle));
            if (!tricy)
            {
                UnityEngine.Object myPrefab = Resources.Load("Tricycle");
                if (myPrefab)
                {
                    GameObject obj = (GameObject)Instantiate(myPrefab, Vector3.zero, Quaternion.identity);
                    Item im = obj.GetComponent<Item>();
                    // Strips the clone suffix so the spawned object has the prefab's plain name:
                    // "Tricycle(Clone)" becomes "Tricycle".
                    obj.name = obj.name.Replace("(Clone)", string.Empty);
                    // Places the tricycle 0.65 units in front of the player, facing the same way
                    // as the player.
                    obj.transform.position = transform.position + transform.forward * 0.65f;
                    obj.transform.rotation = transform.rotation;
                    // Registers the new item with the save system's item list.
                    MainGame.Get.saves.Items.Add(im);

                }
                else
                {
                    Debug.LogWarning("FAILED TO LOAD RESOURCE!!!! TRICYCLE!!! NOOOO!!!");
                }
            }

        }

    }

    private void CheckCloth()
    {
        // The level name is lowercased and tested as a substring, so any level whose name contains
        // either fragment gets the "mental" outfit and every other level gets "normal". Start uses
        // the same test.
        if (Application.loadedLevelName.ToLower().Contains("chapter01_level01") || Application.loadedLevelName.ToLower().Contains("luciussetup"))
            ChangeClothes("mental");
        else
            ChangeClothes("normal");
    }

    /// <summary>
    /// Start fills this list with the child skinned meshes whose names contain "body".
    /// ChangeClothes turns these meshes on and off to show one outfit.
    /// </summary>
    public List<Transform> Clothes = new List<Transform>();

    [HideInInspector]
    public string ContainerLabel = string.Empty;

    /// <summary>
    /// Sets the singleton before any Start runs, so other components' Start methods can already use
    /// Player.Get.
    /// </summary>
    void Awake()
    {
        _instance = this;
        asource = GetComponent<AudioSource>();

        pSkills = GetComponent<PlayerSkills>();
        id = (int)transform.position.sqrMagnitude;

        // With no main camera in the scene, the Rotator prefab is spawned. The next line assumes
        // that Camera.main exists after this.
        if (Camera.main == null)
        {
            Instantiate(Resources.Load("Rotator"));
        }
        if (!Camera.main.GetComponent<MainCamera>())
        {
            Camera.main.gameObject.AddComponent<MainCamera>();
        }

        // Adds the Ragdoll component that SetRagdoll, Knockback and AddRagdollForce drive.
        if (!ragdoll)
        {
            ragdoll = gameObject.AddComponent<Ragdoll>();
        }
    }

    void Start()
    {
        if (MainGame.Get)
        {
            // AudioListener.volume is the global output volume, so the profile's effects volume
            // scales all audio, music included.
            AudioListener.volume = MainGame.Get.SelectedProfile.options.a_sfxvolume;
        }
        // The head bone is the anchor for world text, the stuck debug lines, the shield effect and
        // the knockback camera target.
        Head = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
        startPos = transform.position;
        // Passing true includes inactive children, so the outfit that is currently hidden is still
        // collected.
        SkinnedMeshRenderer[] meshrends = GetComponentsInChildren<SkinnedMeshRenderer>(true);
        // Clearing first drops any entries set in the inspector, so only the body meshes found
        // here are switched later.
        Clothes.Clear();
        foreach (SkinnedMeshRenderer skin in meshrends)
        {
            if (skin.transform.name.ToLower().Contains("body"))
                Clothes.Add(skin.transform);
        }
        if (Application.loadedLevelName.ToLower().Contains("chapter01_level01") || Application.loadedLevelName.ToLower().Contains("luciussetup"))
            ChangeClothes("mental");
        else
            ChangeClothes("normal");
        // Starts animated: bones kinematic, Animator, PlayerMovement and CharacterController on.
        SetRagdoll(false);
        MainGame.Get.RaycastMask = MainGame.Get.PlayerRaycastMask;
        movement = GetComponent<PlayerMovement>();
        // At High quality or above, a spotlight is added to the main camera: 140-degree cone,
        // range 5, intensity 0.3.
        if (MainGame.Get.SelectedProfile.options.g_quality >= GraphicQuality.High)
        {
            Light l = Camera.main.transform.transform.gameObject.AddComponent<Light>();

            l.type = LightType.Spot;
            l.intensity = 0.3f;
            l.spotAngle = 140;
            l.range = 5;
        }
    }


    /// <summary>
    /// stucktimer adds up time spent pushing against something while off the navmesh. stuckinterval
    /// is the next time a check may run, and laststuckpos is the position the movement threshold is
    /// measured against.
    /// </summary>
    float stucktimer = 0;
    float stuckinterval = 0f;

    Vector3 laststuckpos = Vector3.zero;

    /// <summary>
    /// Once a second, or every frame once stucktimer is counting, the player is tested while its
    /// Speed or Strafe animator value is above 0.2. Being within 0.2 of the navmesh, or having
    /// moved over 0.1 from laststuckpos, resets the count. Otherwise frame time is added. Example:
    /// walking into a corner off the mesh starts the count, per-frame checks follow, and after just
    /// over 3 seconds the player is moved.
    /// </summary>
    void StuckCheck()
    {
        // Ragdoll bones move by physics, so stuck detection is paused while ragdolled.
        if (raggy)
            return;
        if (Time.time > stuckinterval || stucktimer > 0)
        {
            stuckinterval = Time.time + 1;
            if (!climbing && (Mathf.Abs(GetComponent<Animator>().GetFloat("Speed")) > 0.2f || Mathf.Abs(GetComponent<Animator>().GetFloat("Strafe")) > 0.2f))
            {
                NavMeshHit hit;
                if (NavMesh.SamplePosition(transform.position, out hit, 0.2f, -1))
                {
                    Debug.DrawLine(Head.position, Head.position + Vector3.up, Color.green, 1);
                    stucktimer = 0;
                }
                else
                    if (Vector3.Distance(transform.position, laststuckpos) > 0.1f)
                    {
                        laststuckpos = transform.position;
                        stucktimer = 0;
                    }
                    else
                    {
                        Debug.Log("stuck");
                        stucktimer += Time.deltaTime;
                        Debug.DrawLine(Head.position, Head.position + Vector3.up, Color.red, 1);

                    }
            }
            else
                stucktimer = 0;
        }
        if (stucktimer > 3)
        {
            NavMeshHit hit;
            // The search radius equals stucktimer, which is just over 3 at this point, so the
            // player jumps to navmesh up to about 3 units away. The timer resets whether or not a
            // spot was found.
            if (NavMesh.SamplePosition(transform.position, out hit, stucktimer, -1))
            {
                transform.position = hit.position;
                Debug.Log("Moved from stuck");
            }
            else
            {
                Debug.Log("Could not move");
            }
            stucktimer = 0;
        }

    }
    /// <summary>
    /// Cached in Start. LevelsAndLifelines reads it to end the level-up animation early once the
    /// player moves.
    /// </summary>
    public PlayerMovement movement;
    /// <summary>
    /// Freezes movement for 1.5 seconds, plays the level-up animation and a child effect, and adds
    /// a skill point. multiplier and lfCol at 1 start the full-screen overlay and the icon flash,
    /// and levelupping starts the icon animation in LevelsAndLifelines.
    /// </summary>
    public void LevelUp()
    {
        Player.Get.cycling = false;
        GetComponent<PlayerMovement>().StopMovement(true);
        // Invoke looks up ContinueMovement by name, so renaming that method would break the
        // un-freeze without any compile error.
        Invoke("ContinueMovement", 1.5f);
        GetComponent<Animator>().Play("LevelUp");

        Transform t = Instantiate(LevelUpEffect, transform.position, transform.rotation) as Transform; t.transform.parent = transform;
        multiplier = 1;
        lfCol = 1;
        SkillEditor.Get.SkillPoints = SkillEditor.Get.SkillPoints + 1;
        SetScreenText("LEVEL UP!");
        MainGame.Get.LeftText("PRESS [" + MainGame.Get.input.GetKey("Skills") + "] FOR SKILLS");
        // DontRequireReceiver keeps SendMessage quiet when nothing on MainGame handles LogLevelUp.
        MainGame.Get.transform.SendMessage("LogLevelUp", SendMessageOptions.DontRequireReceiver);

        // The "+100xp" text is fixed and does not reflect the actual experience gained.
        MainGame.Get.WorldText("+100xp", Head.position, 4, 1f, Color.green, 1.5f);
        levelupping = true;
    }
    void ContinueMovement()
    {
        GetComponent<PlayerMovement>().StopMovement(false);
    }
    /// <summary>
    /// Goes through SetHealth. At full health the value does not rise, so the loss branch runs with
    /// a change of 0: it shows "0hp" and plays the beep.
    /// </summary>
    public void ExtraLife()
    {
        SetHealth(100);
    }

    /// <summary>
    /// New values above 100 are clamped first. A rise plays the gain effect and lifeline animation,
    /// a fall or no change shows the red amount, and a result below zero then ragdolls the player
    /// and starts the game over. Example: Health 30 and SetHealth(-5) shows "-35hp", then ragdoll
    /// and GameOver(5).
    /// </summary>
    public void SetHealth(float newAmount)
    {
        if (newAmount > 100)
            newAmount = 100;
        if (newAmount > Health)
        {
            Transform t = Instantiate(LevelUpEffect, transform.position, transform.rotation) as Transform; t.transform.parent = transform;
            multiplier = 1;
            lfCol = 1;
            Health = newAmount;
            lifelining = true;
            // The "+100hp" text is fixed, whatever the actual gain.
            MainGame.Get.WorldText("+100hp", Head.position, 4, 1f, Color.green, 1.5f);
        }
        else
        {
            multiplier = 1;
            lfCol = 1;
            // The shown amount is the change cast to int, which truncates toward zero: going from
            // 80 to 62.4 shows "-17hp".
            int extra = (int)(newAmount - Health);
            Health = newAmount;
            lifelinelosing = true;
            MainGame.Get.WorldText(string.Empty + extra + "hp", Head.position, 4, 1, Color.red, 1.5f);
            Audio.Get.HudSound(Audio.Get.HudSnd_Lifeline_beep);
        }
        // Only a strictly negative value ends the game, so a player set to exactly 0 stays alive.
        if (newAmount < 0)
        {
            SetRagdoll();
            GameOver(5f);
        }
    }

    public void Die()
    {
        SetRagdoll();
        GameOver(5f);
    }
    /// <summary>
    /// These flags select which HUD animation LevelsAndLifelines plays. Both the gain animations
    /// and the loss animation advance the shared levelupeffecttimer, so if they overlap it runs at
    /// their combined rate.
    /// </summary>
    bool lifelining = false;
    public bool levelupping = false;
    bool lifelinelosing = false;
    float levelupeffecttimer = 0;
    /// <summary>
    /// Spawns the same effect as a level-up and adds 40 mana through the skills component.
    /// </summary>
    public void ExtraMana()
    {
        Transform t = Instantiate(LevelUpEffect, transform.position, transform.rotation) as Transform; t.transform.parent = transform;
        pSkills.AddMana(40);
    }    

    /// <summary>
    /// Ignored while a cutscene runs. Otherwise it replaces any current text and restarts the
    /// fade-in from alpha 0; ScreenTextDrawing handles the timing and removal.
    /// </summary>
    public void SetScreenText(string str)
    {
        if (MainGame.Get.CutsceneRunning)
            return;
        screenAlpha = 0;
        screenText = str;
        screenTextTimer = 0;
    }

    /// <summary>
    /// The early return happens only when a HUD exists and reports it is hidden. With no HUD, the
    /// cogs are still spawned.
    /// </summary>
    public void ShowCogs(Transform attachedTrans)
    {
        if (HUD.Get && !HUD.Check())
        {
            return;
        }
        // The cogs are parented to the given transform so they follow it, then placed half a unit
        // above its origin.
        GameObject cog = Instantiate(MainGame.Get.Cogs, attachedTrans.position, Quaternion.identity) as GameObject;
        cog.transform.parent = attachedTrans;
        cog.transform.position = attachedTrans.position + (Vector3.up * 0.5f);
    }

    /// <summary>
    /// The name is matched case-insensitively. "mental" and "normal" set the enum, and "normal"
    /// also unlocks an achievement when the level index is above 1. Any other name leaves the enum
    /// unchanged but still runs the mesh toggle.
    /// </summary>
    public void ChangeClothes(string clothname)
    {
        switch (clothname.ToLower())
        {
            case "mental":
                clothes = CLOTHES.MENTAL;
                break;
            case "normal":
                clothes = CLOTHES.NORMAL;
                if (Application.loadedLevel > 1)
                {
                    Achievements.Get.SetAchievement("ACH_OLDSUIT");
                }
                break;
        }
        // Shows each listed mesh whose name contains the requested outfit name and hides every
        // other "body" mesh. Example: "normal" shows a mesh named with both "body" and "normal",
        // and hides one named with "body" and "mental".
        foreach (Transform t in Clothes)
        {
            if (t.name.ToLower().Contains(clothname.ToLower()))
            {
                t.gameObject.SetActive(true);
            }
            else
                if (t.name.ToLower().Contains("body"))
                {
                    t.gameObject.SetActive(false);
                }
        }
    }

    /// <summary>
    /// Runs in this order: restore the singleton, stuck check, then either fall checking while
    /// ragdolled or the normal path with detection counters, target distances, the combat timeout
    /// and the kill-combo timeout.
    /// </summary>
    void Update()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        StuckCheck();
        if (raggy)
        {
            if (GetComponent<PlayerMovement>() && !gameOver)
            {
                GetComponent<PlayerMovement>().checkFalling();
            }
            // Returning here pauses the detection counters, the combat timer and the combo timer
            // for as long as the ragdoll lasts.
            return;
        }

        DetectionCounters();
        if (Player.Get)
        {
            // While mind control is active but mindControlled is null, neither distance is updated
            // and both keep their last values.
            if (MindContrlling)
            {
                if (mindControlled)
                {
                    if (Player.Get.TargetedObject)
                    {
                        TargetedObjectDist = Vector3.Distance(mindControlled.transform.position, Player.Get.TargetedObject.position);
                    }

                    if (Player.Get.TargetObject)
                    {
                        TargetObjectDist = Vector3.Distance(mindControlled.transform.position, Player.Get.TargetObject.position);
                    }
                }
            }
            else
            {
                if (Player.Get.TargetedObject)
                {
                    TargetedObjectDist = Vector3.Distance(transform.position, Player.Get.TargetedObject.position);
                }

                if (Player.Get.TargetObject)
                {
                    TargetObjectDist = Vector3.Distance(transform.position, Player.Get.TargetObject.position);
                }
            }
        }
        if (pState == State.Combat)
        {
            combatTimer += Time.deltaTime;
            if (combatTimer > 3)
            {
                pState = State.Normal;
                combatTimer = 0;
            }
        }

        // Murder sets murdertimer to 10, so the combo count returns to 0 once 10 seconds pass
        // without another kill.
        if (murderCounter > 0)
        {
            murdertimer -= Time.deltaTime;
            if (murdertimer < 0)
                murderCounter = 0;
        }
    }
    /// <summary>
    /// gettingDetected is the detection meter's fill, from 0 to 1. DetectionComing raises it,
    /// DetectionIndicator drains and clamps it, and startDetecting enables the drain.
    /// </summary>
    float gettingDetected = 0.0f;
    bool startDetecting = false;
    /// <summary>
    /// Draws the meter only while it is strictly between 0 and 1 and the health bars show; hidden,
    /// it still fills and drains. Outside that range it clamps the value to 1, stops the drain, and
    /// removes the looping violin source. Because this runs from OnGUI, it can run several times
    /// per frame.
    /// </summary>
    void DetectionIndicator()
    {
        // The meter is a 300-pixel bar centered horizontally at y = 100, filled in proportion: a
        // value of 0.4 draws a 120-pixel fill.
        if (gettingDetected < 1 && gettingDetected > 0)
        {
            if (HUD.Get.healthbars)
            {
                GUI.color = Color.white * 0.75f;
                GUI.DrawTexture(new Rect(Screen.width / 2 - 150, 100, 300, 25), HUD.Get.Black);
                GUI.color = detectionColor * 0.75f;
                GUI.DrawTexture(new Rect(Screen.width / 2 - 150, 100, 300 * gettingDetected, 25), HUD.Get.White);
                GUI.color = Color.white * 0.75f;
                GUIH.LabelShd(new Rect(Screen.width / 2 - 75, 100, 150, 25), detectionText, Color.white, Color.blue, new Vector2(0, 1));
            }
        }
        else
        {
            // Clamping to exactly 1 matters because DetectionComing reports detection only when
            // the value equals 1, so detection fires on its next call after this clamp.
            if (gettingDetected > 1)
                gettingDetected = 1;
            startDetecting = false;
            if (detectionSource != null)
            {
                detectionSource.Stop();
                Destroy(detectionSource);
            }
        }
        if (startDetecting)
        {
            // At a quarter of the frame time per call, a full meter would need about four seconds
            // of single calls to empty while nothing refills it.
            gettingDetected -= (Time.deltaTime / 4);
            if (detectionSource != null)
            {
                // Pitch and volume follow the meter: at 0.6 the loop plays at pitch 1.1 and volume
                // 0.6.
                detectionSource.pitch = 0.5f + gettingDetected;
                detectionSource.volume = gettingDetected;
            }
            if (gettingDetected < 0)
            {
                if (detectionSource != null)
                {
                    detectionSource.Stop();
                    Destroy(detectionSource);
                }
                gettingDetected = 0;
                startDetecting = false;
            }
        }
    }

    void OnDestroy()
    {
        // Clears the static reference so Player.Get does not return a destroyed object.
        _instance = null;
    }

    void OnDrawGizmos()
    {
    }

    /// <summary>
    /// After PlayerHeard or PlayerSeen, the counter runs down for 1 second, then the level drops by
    /// one every 0.1 seconds. Example: level 5 reaches 0 after another 0.5 seconds, and the flag
    /// clears on the next frame, so Heard or Detected lasts about 1.5 seconds after the last call.
    /// </summary>
    void DetectionCounters()
    {
        if (soundCounter > 0)
            soundCounter -= Time.deltaTime;
        else if (SoundLevel > 0)
        {
            soundCounter = 0.1f;
            SoundLevel--;
        }
        else Heard = false;

        if (detectCounter > 0)
            detectCounter -= Time.deltaTime;
        else if (SeeLevel > 0)
        {
            detectCounter = 0.1f;
            SeeLevel--;
        }
        else Detected = false;

        // isAction expires at endAction, which setAction sets 5 seconds ahead.
        if (isAction & Time.time > endAction)
        {
            isAction = false;
        }

        // The restricted-area state ends 0.5 seconds after the last SetDetectionArea call, so
        // callers must keep calling it each frame to hold it.
        if (detectionArea)
        {
            detectAreaCounter += Time.deltaTime;
            if (detectAreaCounter > 0.5f)
            {
                detectionArea = false;
                detectAreaCounter = 0;
            }
        }
        if (Detectionflashtimer > 0)
            Detectionflashtimer -= Time.deltaTime;
    }
    /// <summary>
    /// The "RESTRICTED AREA" text appears only on entering, while the flag is still false. Repeated
    /// calls just refresh the 0.5-second window and the flash timer.
    /// </summary>
    public void SetDetectionArea()
    {
        if (!detectionArea)
        {
            Player.Get.SetScreenText("RESTRICTED AREA");
        }
        detectAreaCounter = 0;
        Detectionflashtimer = 1;
        detectionArea = true;
    }
    /// <summary>
    /// Screen text is drawn before the HUD check, so messages such as "GAME OVER" still show when
    /// the HUD is hidden. Everything after the check is HUD: mind-control label, item window,
    /// target markers, lifeline overlay, bars, detection meter and visibility icons.
    /// </summary>
    void OnGUI()
    {
        if (MainGame.Get)
        {
            ScreenTextDrawing();
        }
        if (!HUD.Check())
        {
            return;
        }
        if (!MainGame.Get)
            return;
        GUI.skin = MainGame.Get.MenuSkin;
        // Copies the shared style so the alignment and color changes below do not alter MainGame's
        // DefaultStyle.
        GUIStyle stl = MainGame.Get.DefaultStyle != null ? new GUIStyle(MainGame.Get.DefaultStyle) : new GUIStyle();

        stl.alignment = TextAnchor.UpperCenter;
        stl.normal.textColor = Color.white;
        if (mindControlled != null)
        {
            GUI.Label(new Rect(Screen.width / 2 - 100, 40, 200, 40), "MINDCONTROLLING: \n" + mindControlled.myname.ToString().ToUpper() + "\n PRESS [" + MainGame.Get.input.GetKey("Holster") + "] TO STOP!", stl);
        }
        stl.normal.background = HUD.Get.SelectedItemBG;
        stl.alignment = TextAnchor.LowerLeft;
        stl.imagePosition = ImagePosition.ImageLeft;
        if (HUD.Get.itemcorn)
        {
            // The window starts 56 pixels past the left edge and 200 above the bottom, so part of
            // the 256-pixel square is off-screen. ItemWindow draws the selected item's icon inside
            // it.
            GUI.Window(1, new Rect(-56, Screen.height - 200, 256, 256), ItemWindow, string.Empty, stl);

        }       
        GUI.skin = MainGame.Get.MainSkin;
        float topIconSize = 75;
        // The red tint applies to the TargetObject marker drawn next. The TargetedObject marker
        // sets its own color.
        if (detectionArea)
        {
            GUI.color = Color.red;
        }
        else
        {
            GUI.color = Color.white;
        }
        drawHighlight();
        // The overlay's alpha is multiplier itself. This path lowers it by 0.2 per second of
        // calls, so from 1 it fades over about five seconds, faster while LevelsAndLifelines or
        // LifeLineEffect also lower it.
        if (multiplier > 0)
        {
            GUI.color = new Color(1, 1, 1, multiplier);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.LifelineEffectFull);
     
                if (multiplier > 0)
                {
                    multiplier -= (Time.deltaTime * 0.2f);
                }

        }
        GUI.color = Color.white;
        LevelsAndLifelines();
        DetectionIndicator();
        drawSeeing(topIconSize);
       
    }

    /// <summary>
    /// Both bars use 1.5 pixels per point on a 150-pixel track, so 100 health or 100 experience
    /// fills it. Skill-point pips are 10 pixels wide and at most 15 are drawn, which also spans 150
    /// pixels.
    /// </summary>
    private void LevelsAndLifelines()
    {
        if (HUD.Get.healthbars)
        {
            GUI.color = Color.white;
            GUIStyle stlc = MainGame.Get.DefaultStyle != null ? new GUIStyle(MainGame.Get.DefaultStyle) : new GUIStyle();
            stlc.fontSize = 20;
            stlc.alignment = TextAnchor.LowerLeft;
            stlc.normal.textColor = Color.white;
            GUI.color = Color.white * 0.75f;
            GUI.DrawTexture(new Rect(63, 15, 150, 25), HUD.Get.Black);
            GUI.DrawTexture(new Rect(63, 15, 1.5f * Health, 25), HUD.Get.Red);

            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(15, 0, 50, 50), HUD.Get.Lifeline);
            GUI.color = Color.red * 0.75f;
            GUI.DrawTexture(new Rect(70, 42, 150, 15), HUD.Get.Black);
            GUI.DrawTexture(new Rect(70, 42, 1.5f * pSkills.experience, 15), HUD.Get.Red);

            for (int i = 0; i < SkillEditor.Get.SkillPoints; i++)
            {
                if (i < 15)
                {
                    GUI.DrawTexture(new Rect(70 + (i * 10), 44.5f, 10, 10), HUD.Get.SkillsLevel);
                }
            }
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(45, 35, 30, 30), HUD.Get.Levels);
            if (lifelinelosing)
            {

                // The loss animation advances the timer by 0.25 per second, about 4 seconds in
                // all: the icon shrinks from 100 to 50 pixels, slides from the top-left toward the
                // left middle of the screen and fades out.
                levelupeffecttimer += Time.deltaTime * 0.25f;
                GUI.color = Color.white * (1 - levelupeffecttimer);
                Vector2 size = Vector2.Lerp(new Vector2(100, 100), new Vector2(50, 50), levelupeffecttimer);
                Vector2 pos = Vector2.Lerp(new Vector2(-20, 25), new Vector2(5, Screen.height / 2), levelupeffecttimer);
                if (levelupeffecttimer > 1)
                {
                    lifelinelosing = false;
                    levelupeffecttimer = 0;
                }
                GUI.DrawTexture(new Rect(pos.x, pos.y - size.y / 2, size.x, size.y), HUD.Get.Lifeline);
            }
            // The gain animations advance the timer by 0.5 per second, about 2 seconds: a
            // 300-pixel icon in the screen center shrinks to 50 pixels and flies to its corner
            // slot while a flashing overlay pulses at the slot, red for a level-up and green for a
            // health gain.
            if (levelupping || lifelining)
            {
                levelupeffecttimer += Time.deltaTime * 0.5f;

                Vector2 size = Vector2.Lerp(new Vector2(300, 300), new Vector2(50, 50), levelupeffecttimer);
                lfCol -= Time.deltaTime;
                multiplier -= Time.deltaTime;
                if (levelupping)
                {


                    GUI.color = Color.red * Mathf.PingPong(Time.time * 10, 1);
                    if (lfCol > 0)
                    {
                        GUI.DrawTexture(new Rect(45, 35, 50, 50), HUD.Get.LifelineEffect);
                    }
                    GUI.color = Color.white;
                    Vector2 pos = Vector2.Lerp(new Vector2(Screen.width / 2 - size.x / 2, Screen.height / 2 - size.y / 2), new Vector2(45, 35), levelupeffecttimer);

                    GUI.DrawTexture(new Rect(pos.x, pos.y, size.x, size.y), HUD.Get.Levels);
                }
                else
                {

                    GUI.color = Color.green * Mathf.PingPong(Time.time * 10, 1);
                    if (lfCol > 0)
                    {
                        GUI.DrawTexture(new Rect(15, 5, 50, 50), HUD.Get.LifelineEffect);
                    }
                    GUI.color = Color.white;
                    Vector2 pos = Vector2.Lerp(new Vector2(Screen.width / 2 - size.x / 2, Screen.height / 2 - size.y / 2), new Vector2(5, 25), levelupeffecttimer);

                    GUI.DrawTexture(new Rect(pos.x, pos.y, size.x, size.y), HUD.Get.Lifeline);
                }

                // The animation also ends as soon as PlayerMovement reports movement that is not
                // stopped. The Animator is then cross-faded to "Falling" and all gain flags and
                // the timer are reset.
                if (levelupeffecttimer > 1 || (movement.is_moving && !movement.stopMovement))
                {
                    GetComponent<Animator>().CrossFade("Falling", 0.05f);
                    lifelining = false;
                    levelupping = false;
                    levelupeffecttimer = 0;
                }
            }
        }

    }

   

    /// <summary>
    /// multiplier is the alpha of the full-screen lifeline overlay, and lfCol keeps the corner
    /// flash visible while it is above 0. SetHealth, LevelUp and LifeLineEffect raise them, and the
    /// HUD code lowers them.
    /// </summary>
    public float multiplier = 0;
    float lfCol = 0;
    /// <summary>
    /// While shieldOn is set, Explode and both LethalItemHit overloads return at once, so the
    /// player cannot be hit during a shield.
    /// </summary>
    bool shieldOn = false;

    /// <summary>
    /// Holds the player in a damage pose for the given duration while two shield effects play, then
    /// gives control back and fades the shield's distortion over 2 seconds before removing both
    /// effects. A force direction turns the player to face it and uses the heavier animation.
    /// </summary>
    public IEnumerator TelekShield( float duration,Vector3? forceDir=null)
    {
        if (!MainGame.Get)
            yield break;
        shieldOn = true;
        Player.Get.cycling = false;
        if (forceDir != null)
        {
            // The vertical part is dropped so the player only turns about the vertical axis: a
            // force of (3, 5, 4) becomes (0.6, 0, 0.8).
            Vector3 force = new Vector3(forceDir.Value.x, 0, forceDir.Value.z).normalized;
            transform.rotation = Quaternion.LookRotation(force);
            GetComponent<PlayerMovement>().StopMovement(true);
            GetComponent<Animator>().CrossFade("Damage", 0.1f);
        }
        else
        {
            GetComponent<PlayerMovement>().StopMovement(true);
            GetComponent<Animator>().CrossFade("DamageSmall", 0.1f);
        }
        Transform shieldTrans = (Transform)Instantiate(MainGame.Get.TelekShieldEffect, transform.position, Quaternion.identity);

        Transform shield2Trans = (Transform)Instantiate(MainGame.Get.TelekShieldEffect, transform.position, Quaternion.identity);

        float dur = Time.time + duration;
        isAction = true;
        Audio.Get.HudSound(Audio.Get.HudSnd_TelekShield,2);
        shieldTrans.renderer.material.SetFloat("_BumpAmt", 50);
        // Movement is stopped again every frame for the whole duration. The loop also ends early
        // if the first shield object is destroyed elsewhere.
        while (Time.time < dur && shieldTrans)
        {
            GetComponent<PlayerMovement>().StopMovement(true);
            // The second effect sits at the collider center and grows 5 units of scale per second,
            // while the first follows the head with a small pulse.
            shield2Trans.localScale += Vector3.one * Time.deltaTime * 5;
            shieldTrans.position = Head.position;
            shield2Trans.position = transform.collider.bounds.center;
            shieldTrans.localScale = (transform.localScale * 1.5f) + Vector3.one * Mathf.PingPong(Time.time, 0.1f);
            shieldTrans.renderer.material.SetFloat("_BumpAmt", 50);
            yield return null;
        }
        


        if (!GetComponent<Animator>())
            yield break;
        if (!cycling)
            GetComponent<Animator>().CrossFade("Walking", 0.1f);
        else
            GetComponent<Animator>().CrossFade("Tricycle", 0.1f);

        GetComponent<PlayerMovement>().StopMovement(false);
        // The timer falls by 25 per second from 50, so this phase lasts 2 seconds, and _BumpAmt
        // follows it from 50 down to 0.
        float timer = 50;
        while (timer > 0)
        {
            timer -= Time.deltaTime * 25;
            shieldTrans.position = Head.position;
          
            shieldTrans.localScale = (transform.localScale * 1.5f) + Vector3.one * Mathf.PingPong(Time.time, 0.1f);
            shieldTrans.renderer.material.SetFloat("_BumpAmt", timer);
            yield return null;
        }
        shieldOn = false;
        isAction = false;
        Destroy(shieldTrans.gameObject);
        Destroy(shield2Trans.gameObject);


    }

    /// <summary>
    /// Uses the distance on the floor plane (x and z), within 1.5 units. While health is left, this
    /// knocks the player back; otherwise it throws the ragdoll away from the blast and upward.
    /// </summary>
    public void Explode(Transform t)
    {
        // An active shield blocks the blast completely.
        if (shieldOn)
            return;
        if (Vector2.Distance(t.position.xz(), transform.position.xz()) > 1.5f)
        {
            return;
        }
        Player.Get.cycling = false;
        if (Health > 0)
        {
            KnockBack();
        }
        else
        {
            // The push points away from the blast, tilted upward: a blast directly east at the
            // same height gives (-0.707, 0.707, 0), scaled to a speed of 4.
            Vector3 force=(transform.position - t.position).normalized;
            force = (force + Vector3.up).normalized;
            SetRagdoll();
            AddRagdollForce(force * 4);
            GameOver(5f);


        }
    }
    /// <summary>
    /// Leaves the tricycle state and sets the ragdoll's velocity. The caller must have ragdolled
    /// the player first.
    /// </summary>
    void AddRagdollForce(Vector3 force)
    {
        Player.Get.cycling = false;

        ragdoll.SetVelocity(force);
    }
    public void KnockBack()
    {
        Player.Get.cycling = false;

        StartCoroutine(Knockback());
    }
    /// <summary>
    /// Disables movement, points the camera at the head, and deals 10 to 19 damage, since
    /// Random.Range with ints excludes the maximum; health is truncated first, so 57.8 loses from
    /// 57. The body is then launched, and the coroutine waits for it to settle and for the revive
    /// states to finish before restoring control.
    /// </summary>
    IEnumerator Knockback()
    {
     
        if (gameOver)
            yield break;
        var pm = GetComponent<PlayerMovement>();
        if (pm)
        {
            pm.enabled = false;

        }
        var animator = GetComponent<Animator>();

        Camera.main.transform.parent.GetComponent<SmoothFollow>().target=Head;
        CharacterController controller = GetComponent<CharacterController>();
        // If this damage takes health below zero, SetHealth has already started the game over, and
        // the gameOver checks in the waits below end the coroutine.
        SetHealth((int)Health - UnityEngine.Random.Range(10, 20));
        Transform hips = animator.GetBoneTransform(HumanBodyBones.Hips);
        if (raggy)
        {
            ragdoll.SetVelocity(hips.right * 4);
        }
        else
        {
            // A wall within 3 units behind the head ragdolls the player at once. Otherwise the
            // Knockback animation plays for 0.15 seconds before the ragdoll takes over.
            if (Physics.Raycast(new Ray(Head.position, -transform.forward), 3f, MainGame.Get.WallsMask))
            {
                SetRagdoll();
                ragdoll.SetVelocity(-transform.forward * 4,hips);
            }
            else
                if (!ragdoll.ragdolled)
                {
                    animator.Play("Knockback");
                    yield return new WaitForSeconds(0.15f);
                    if (gameOver)
                        yield break;
                    SetRagdoll();
                    ragdoll.SetVelocity(-transform.forward * 4);
                }
                else
                     ragdoll.SetVelocity(-transform.forward * 4);
        }

        // Waits until the hips move slower than 0.2 units per second, then clears ragdolled and
        // waits out any Revive or ReviveStomach state before turning animation back on.
        while (hips.rigidbody && 0.2f<hips.rigidbody.velocity.magnitude && !gameOver)
        {
            yield return null;
        }
        if (gameOver)
            yield break;
        ragdoll.ragdolled = false;
        while ((ragdoll && ragdoll.ragdolled ||
            ( animator.GetCurrentAnimatorStateInfo(0).IsName("Revive")
            || animator.GetCurrentAnimatorStateInfo(0).IsName("ReviveStomach")
            )) && !gameOver )
            yield return null;
        if (gameOver)
            yield break;
        SetRagdoll(false);
        NavMeshHit hit;
        if (!NavMesh.SamplePosition(transform.position, out hit, 0.2f, -1))
        {
            // This fallback search uses StuckCheck's current stucktimer value as its radius.
            if (NavMesh.SamplePosition(transform.position, out hit, stucktimer, -1))
            {
                transform.position = hit.position;
                Debug.Log("Moved from stuck");
            }
        }
        // The camera goes back to following the root, and PlayerMovement is turned on again with
        // root motion off.
        Camera.main.transform.parent.GetComponent<SmoothFollow>().target = transform;
        if (gameObject.GetComponent<PlayerMovement>())
        {
            gameObject.GetComponent<PlayerMovement>().enabled=true;
            animator.applyRootMotion = false;
        }
           

    }

    /// <summary>
    /// Health is tested before the damage. A living player loses 25 to 39 and gets a 5-second
    /// shield facing the impact. Otherwise the player is ragdolled, the body part nearest the
    /// contact is pushed along the reversed relative velocity times 100, blood is spawned there,
    /// and the game over starts.
    /// </summary>
    public void LethalItemHit(Transform item, Collision col)
    {
        if (shieldOn)
            return;
        Player.Get.cycling = false;
        if (Player.Get.Health > 0)
        {
            SetHealth(Health - UnityEngine.Random.Range(25, 40));
            StartCoroutine(TelekShield(5, col.relativeVelocity));

        }
        else
        {
            SetRagdoll();
            Vector3 force = -col.relativeVelocity * 100;

            // Blood is parented to the pushed body part when one is found, so it moves with that
            // limb.
            Transform point = AddPointForce(col.contacts[0].point, force);
            Transform bloodEffect = (Transform)Instantiate(MainGame.Get.BloodSplash, col.contacts[0].point, Quaternion.LookRotation(-col.contacts[0].normal));
            if (point!=null)
                bloodEffect.parent = point;
            GameOver(5f);
        }

    }
    /// <summary>
    /// This overload tests Lifelines, not Health. It deals 25 to 39 damage and starts a 3-second
    /// shield, turned toward the item only when the item moves faster than 5 units per second.
    /// </summary>
    public void LethalItemHit(Transform item)
    {
        if (shieldOn)
            return;
        if (Player.Get.Lifelines > 0)
        {
            SetHealth(Health - UnityEngine.Random.Range(25, 40));
            if (item.rigidbody.velocity.magnitude > 5)
            {
                StartCoroutine(TelekShield(3, item.rigidbody.velocity));
            }
            else
            {
                 StartCoroutine(TelekShield(3));
            }
        }
        else
        {
            SetRagdoll();
            GameOver(5f);
        }
    }
    /// <summary>
    /// Pushes the child rigidbody whose collider center is nearest the point and returns its
    /// transform. Bodies 100 units or more away are never picked, so null comes back when none is
    /// closer.
    /// </summary>
    Transform AddPointForce(Vector3 point, Vector3 force)
    {
        float dist=0;
        float shortestD = 100;
        Rigidbody nearest=null;
        var rbodies = GetComponentsInChildren<Rigidbody>();
        foreach (var rb in rbodies)
        {
            dist = Vector3.Distance(point, rb.collider.bounds.center);
            if (shortestD > dist)
            {
                nearest = rb;
                shortestD = dist;
            }

        }
        if (nearest)
        {
            nearest.AddForce(force);
            return nearest.transform;
        }
        return null;
    }

    /// <summary>
    /// A null value means no message. ScreenTextDrawing sets it back to null once the fade-out
    /// ends.
    /// </summary>
    string screenText;

    public float screenAlpha = 0;
    /// <summary>
    /// Alpha rises by 1 per second up to 1 while the timer is under 5 seconds, then falls by 1 per
    /// second, so a message lasts about 6 seconds. The background widens with alpha up to 350
    /// pixels. The label draws only above alpha 0.5, where alpha times 2 is already past 1 and
    /// Mathf.Lerp clamps it, so the label always has its full 250-pixel width.
    /// </summary>
    void ScreenTextDrawing()
    {
        if (screenText != null && HUD.Get)
        {
            GUI.color = new Color(1f, 1f, 1f, screenAlpha * 0.5f);
            GUIStyle stl = new GUIStyle();
            stl.alignment = TextAnchor.MiddleCenter;
            stl.fontSize = 24;
            stl.normal.textColor = Color.white;

            GUI.DrawTexture(new Rect(Screen.width / 2 - Mathf.Lerp(0, 175, screenAlpha), Screen.height / 2 - 105, Mathf.Lerp(0, 350, screenAlpha), 150), HUD.Get.ScreenTextBG);
            GUI.color = new Color(1, 1, 1, screenAlpha * 1);
            if (screenAlpha > 0.5f)
            {
                GUI.Label(new Rect(Screen.width / 2 - Mathf.Lerp(0, 125, screenAlpha*2), Screen.height / 2 - 75, Mathf.Lerp(0, 250, screenAlpha*2), 100), screenText, stl);
            }

            screenTextTimer += Time.deltaTime;
            if (screenTextTimer > 5)
            {
                screenAlpha -= Time.deltaTime;
                if (screenAlpha < 0)
                {
                    screenTextTimer = 0;
                    screenText = null;
                }
            }
            else
                if (screenAlpha < 1f)
                {
                    screenAlpha += Time.deltaTime;
                }
            GUI.color = Color.white;
        }
    }

    /// <summary>
    /// Alpha of the target info window. It eases toward opaque while a target is shown, drops to
    /// 0.1 while screen text is up, and is reset to transparent when no object is targeted.
    /// </summary>
    public Color txtCol= new Color(1, 1, 1, 0);
    void drawHighlight()
    {
        if (Player.Get && HUD.Check() && Camera.main && HUD.Get.cursorVisible)
        {
            if (TargetObject != null)
            {
                // The pulse makes the marker swing between 80 and 120 pixels. The screen y is
                // flipped because WorldToScreenPoint counts from the bottom and GUI counts from
                // the top.
                float siner = Mathf.Sin(Time.time * 5) * 20;
                Vector2 pos = Vector2.zero;
                if (TargetObject.GetComponent<Item>())
                {
                    if (TargetObject.GetComponent<Item>().Targetable)
                    {
                        pos = Camera.main.WorldToScreenPoint(TargetObject.rigidbody.collider.bounds.center);
                        GUI.DrawTexture(new Rect(pos.x - 50 - siner / 2, Screen.height - pos.y - 50 - siner / 2, 100 + siner, 100 + siner), HUD.Get.TargetTexture);
                    }
                }
                else if (TargetObject.GetComponent<EnemyScript>())
                {
                    pos = Camera.main.WorldToScreenPoint(TargetObject.GetComponent<EnemyScript>().head.position);
                    GUI.DrawTexture(new Rect(pos.x - 50 - siner / 2, Screen.height - pos.y - 50 - siner / 2, 100 + siner, 100 + siner), HUD.Get.TargetTexture);
                }

            }


            if (TargetedObject != null)
            {
                // The vector runs from the target to the camera. An angle under 90 degrees to the
                // camera's forward means the target is behind the camera, so nothing more is
                // drawn: a target straight ahead gives 180 degrees and is drawn.
                Vector3 dir = Camera.main.transform.position - TargetedObject.position;
                var angl= Vector3.Angle(Camera.main.transform.forward,dir);
                if (Mathf.Abs(angl) < 90)
                {
                    return;
                }
                Vector2 pos = Vector2.zero;
                // The marker goes on the head of an enemy or boss when one is set, otherwise on
                // the collider center or the transform position.
                if (TargetedObject.GetComponent<EnemyScript>())
                {
                    if (TargetedObject.GetComponent<EnemyScript>().head)
                    {
                        pos = Camera.main.WorldToScreenPoint(TargetedObject.GetComponent<EnemyScript>().head.position);
                    }
                    else
                    {
                        pos = Camera.main.WorldToScreenPoint(TargetedObject.transform.position);
                    }
                }
                else
                    if (TargetedObject.GetComponent<BossScript>())
                    {
                        if (TargetedObject.GetComponent<BossScript>().head)
                        {
                            pos = Camera.main.WorldToScreenPoint(TargetedObject.GetComponent<BossScript>().head.position);
                        }
                        else
                        {
                            pos = Camera.main.WorldToScreenPoint(TargetedObject.transform.position);
                        }
                    }
                    else
                        if (TargetedObject.transform.collider)
                            pos = Camera.main.WorldToScreenPoint(TargetedObject.collider.bounds.center);
                        else
                            pos = Camera.main.WorldToScreenPoint(TargetedObject.transform.position);

                // The marker is green within 2 units of the player and red beyond that.
                if (Vector3.Distance(Player.Get.transform.position, TargetedObject.position) < 2)
                {

                    GUI.color = Color.green;
                }
                else
                {

                    GUI.color = Color.red;
                }

                GUI.DrawTexture(new Rect(pos.x - 50, Screen.height - pos.y - 50, 100, 100), HUD.Get.TargetedTexture);
                txtCol = Color.Lerp(txtCol, new Color(1, 1, 1, 1), Time.deltaTime);
                GUI.color = txtCol;
                if (screenText != null)
                {
                    txtCol = new Color(1, 1, 1, 0.1f);
                }
                if (txtCol.a > 0)
                {
                    // Window 112 calls TargetWindow, which asks the target to draw its own
                    // information text.
                    GUILayout.Window(112, new Rect(pos.x + 25, Screen.height - pos.y - 25, 250, 200), TargetWindow, string.Empty, MainGame.Get.DefaultStyle);
                }
                GUI.color = new Color(1, 1, 1, 1);
            }
            else
            {
                txtCol = new Color(0, 0, 0, 0);
            }
        }
    }
    /// <summary>
    /// Draws five bars to the left of center, each 10 pixels further out, 2 pixels higher and 5
    /// pixels taller than the last. Bars below SoundLevel are opaque and the rest a quarter opaque,
    /// and the ear icon shows only while Heard is set.
    /// </summary>
    void drawHearing(float topIconSize)
    {
        for (int i = 0; i < 5; i++)
        {
            if (SoundLevel > i)
            {
                GUI.color = new Color(1, 1, 1, 1);
            }
            else
            {
                GUI.color = new Color(1, 1, 1, 0.25f);
            }
            Vector2 pos = new Vector2(Screen.width / 2 - topIconSize - 10 * i, 24 - i * 2);
            GUI.DrawTexture(new Rect(pos.x, pos.y, 24, 48 + i * 5), HUD.Get.DetectionBar_L);

        }
        if (Heard)
        {
            GUI.color = Color.white;

        }
        else
        {
            GUI.color = new Color(0, 0, 0, 0);
        }
        GUI.DrawTexture(new Rect(Screen.width / 2 - topIconSize, 10, topIconSize, topIconSize), HUD.Get.HeardTexture);
    }

    float dalpha = 0f;
    /// <summary>
    /// dalpha fades the seen indicator in at 1 per second while Detected and out at the same rate
    /// afterwards. The side bars draw only while Detected. When not detected, the eye icon keeps
    /// the color left by the last bar pass.
    /// </summary>
    void drawSeeing(float topIconSize)
    {
        if (!HUD.Get.healthbars)
            return;
        if (Detected && dalpha < 1)
        {
            dalpha += Time.deltaTime;
        }
        for (int i = 0; i < 5; i++)
        {
            if (SeeLevel > i)
            {
                GUI.color = new Color(1, 1, 1, dalpha);
            }
            else
            {
                GUI.color = new Color(1, 1, 1, 0.25f * dalpha);
            }
            Vector2 leftBarPos = new Vector2(Screen.width / 2 - topIconSize - 10 * i, 24 - i * 2);
            if (Detected)
            {
                GUI.DrawTexture(new Rect(leftBarPos.x, leftBarPos.y, 24, 48 + i * 5), HUD.Get.DetectionBar_L);
            }

            Vector2 rightBarPos = new Vector2(Screen.width / 2 + topIconSize / 2 + 16 + 10 * i, 24 - i * 2);
            if (Detected)
            {
                GUI.DrawTexture(new Rect(rightBarPos.x, rightBarPos.y, 24, 48 + i * 5), HUD.Get.DetectionBar_R);
            }

        }
        if (Detected)
        {
            GUI.color = Color.white * dalpha;
        }
        else
        {
            if (dalpha > 0)
                dalpha -= Time.deltaTime;
        }
        GUI.DrawTexture(new Rect(Screen.width / 2 - topIconSize / 2, 10, topIconSize, topIconSize), HUD.Get.VisibleTexture);
        GUI.color = Color.white;
    }



    /// <summary>
    /// SendMessage calls every method with the given name on this GameObject's components. With the
    /// default options Unity logs an error when no receiver exists, so skill names must match real
    /// method names.
    /// </summary>
    public void UseSkill(string skillname, float skillLevel)
    {
        SendMessage(skillname, skillLevel);
    }

    public void HeatVision(int SkillLevel)
    {

        Debug.Log("HeatVision");
        StartCoroutine(HeatVis());

    }

    /// <summary>
    /// Keeps heatVision set for as long as the skills component reports channeling.
    /// </summary>
    IEnumerator HeatVis()
    {
        heatVision = true;
        while (pSkills.channeling)
            yield return null;
        heatVision = false;
    }
    public void Invisibility()
    {
        if (!invisible)
            StartCoroutine(Invis());
     
    }
    /// <summary>
    /// Toggles each active child skinned mesh renderer, pins SeeLevel at -1 every frame and turns
    /// off light detection for as long as channeling lasts, then toggles the same renderers back
    /// and turns light detection on again.
    /// </summary>
    IEnumerator Invis()
    {
        invisible = true;
         SkinnedMeshRenderer[] meshrends = GetComponentsInChildren<SkinnedMeshRenderer>();
         foreach (SkinnedMeshRenderer skin in meshrends)
         {
             skin.enabled =!skin.enabled;
         }
        if(GetComponentInChildren<LightDetecting>())
        GetComponentInChildren<LightDetecting>().enabled=false;
        while (pSkills.channeling)
        {
            // A SeeLevel below zero keeps all seen bars unlit and lets DetectionCounters clear
            // Detected.
            SeeLevel = -1;
            yield return null;
        }
        foreach (SkinnedMeshRenderer skin in meshrends)
        {
            skin.enabled = !skin.enabled;
        }
        if (GetComponentInChildren<LightDetecting>())
            GetComponentInChildren<LightDetecting>().enabled = true;
        invisible = false;
    }

 

    /// <summary>
    /// Ends any mind control first. StartCoroutine runs LifeLineEffect up to its first yield right
    /// away, so health is already reset to 100 when the next line subtracts 20 to 29, which leaves
    /// 71 to 80 health and one lifeline fewer.
    /// </summary>
    public void LifeLine()
    {
        if (MindContrlling)
        {
            mindControlled.MindControl(false, true);
        }
         StartCoroutine(LifeLineEffect());
         lifelinelosing = true;
         SetHealth(Health - UnityEngine.Random.Range(20, 30));


    }
    public EnemyScript busterKeaton;

    /// <summary>
    /// Only acts when an enemy is assigned to busterKeaton: it resumes that enemy's navigation and
    /// sends an effect from the right hand toward the enemy's head. The skill sound plays either
    /// way.
    /// </summary>
    public void MemoryEraseEffect()
    {
        if (busterKeaton)
        {
            Player.Get.cycling = false;
            busterKeaton.nav.Continue();
            Transform memErase = (Transform)Instantiate(MainGame.Get.LifelineEffect02, GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand).position, Quaternion.identity);
            memErase.GetComponent<MagicEffect>().target = busterKeaton.head;
        }
        Audio.Get.HudSound(Audio.Get.HudSnd_Skill);
    }
    public void MemEraseStart()
    {
        Player.Get.cycling = false;
        Audio.Get.HudSound(Audio.Get.HudSnd_CinematicBoom);
        Instantiate(MainGame.Get.LifelineEffect, GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand).position, Quaternion.identity);
    }

    /// <summary>
    /// The flashing phase lasts 1.5 seconds (timer 3 falling at 2 per second), with lfCol pulsing
    /// between 0.25 and 0.5, then lfCol fades to 0. After that, the suspicion, murder and action
    /// flags are cleared, a message is logged, the world text shows, and movement is released one
    /// second later.
    /// </summary>
    IEnumerator LifeLineEffect()
    {
        Player.Get.cycling = false;
        multiplier = 1;
        Player.Get.Lifelines -= 1;
        Player.Get.Health = 100;
        Audio.Get.HudSound(Audio.Get.HudSnd_Lifeline_beep);
        float timer = 3;
        multiplier = 1;
        while (timer > 0)
        {
            timer -= Time.deltaTime*2;
            lfCol = 0.25f + Mathf.PingPong(Time.time * 0.5f, 0.25f);
            multiplier -= Time.deltaTime;
            yield return null;
        }
        while (lfCol > 0)
        {
            lfCol -= Time.deltaTime;
            yield return null;
        }
        lfCol = 0;
        MainGame.Get.transform.SendMessage("LogLifeline", SendMessageOptions.DontRequireReceiver);

        Player.Get.isSuspect = false;
        Player.Get.isMurder = false;
        Player.Get.isAction = false;
        yield return new WaitForSeconds(0.1f);
        MainGame.Get.WorldText("LIFELINE LOST!", Head.position, 4, 1, Color.red, 1.5f);

        yield return new WaitForSeconds(1);
        if (GetComponent<PlayerMovement>())
        {
            GetComponent<PlayerMovement>().StopMovement(false);
        }
    }
    /// <summary>
    /// Calling with a value different from the current one sets it and starts the 5-second expiry.
    /// Calling with the same value clears the flag, so setAction(true) twice in a row leaves
    /// isAction false.
    /// </summary>
    public void setAction(bool state)
    {
        if (isAction != state)
        {
            endAction = Time.time + 5;
            isAction = state;
        }
        else
        {
            isAction = false;
        }
    }

    /// <summary>
    /// Returns the item name for an Item, the root object's name for an enemy, and an empty string
    /// otherwise or when nothing is targeted.
    /// </summary>
    string getTargetName()
    {
        string str = string.Empty;
        if (TargetedObject == null)
            return str;
        if (TargetedObject.GetComponent<Item>())
        {
            str = TargetedObject.GetComponent<Item>().itemName;
        }
        else
            if (TargetedObject.GetComponent<EnemyScript>())
            {
                str = TargetedObject.root.name;
            }
        return str;
    }

    string getItemName()
    {
        string str = string.Empty;
        if (SelectedItem == null)
            return str;
        str = SelectedItem.GetComponent<Item>().itemName;
        return str;

    }
    void TargetWindow(int id)
    {
        GUI.skin = MainGame.Get.MainSkin;

        if (TargetedObject == null)
            return;
        // The target draws its own contents inside this window when it handles InfoText.
        TargetedObject.SendMessage("InfoText", false, SendMessageOptions.DontRequireReceiver);


    }

    /// <summary>
    /// The item window is dimmer when nothing is selected. The icon box is pushed 120 pixels down
    /// and 50 right and drawn at 80 by 80 pixels.
    /// </summary>
    void ItemWindow(int WindowID)
    {
        if (SelectedItem != null)
        {
            GUI.color = Color.white * 0.75f;
        }
        else
        {
            GUI.color = Color.white * 0.5f;
        }
        GUIStyle stl = MainGame.Get.DefaultStyle != null ? new GUIStyle(MainGame.Get.DefaultStyle) : new GUIStyle();

        stl.normal.background = null;

        GUILayout.Space(120);
        GUILayout.BeginHorizontal();
        GUILayout.Space(50);
        if (SelectedItem != null)
        {
            GUILayout.Box(SelectedItem.GetComponent<Item>().icon, stl, GUILayout.Width(80), GUILayout.Height(80));
        }

        GUILayout.EndHorizontal();
    }





    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // While walking forward, hitting a door opens or closes it and skips all the pushing
        // below.
        if (GetComponent<Animator>().GetFloat("Speed") > 0)
            if (CheckForDoors(hit))
                return;
        Rigidbody body = hit.rigidbody;

        // no rigidbody
        if (body == null || body.isKinematic)
            return;

        // Bodies belonging to an enemy hierarchy are never pushed by walking into them.
        if (body.transform.root.GetComponent<EnemyScript>())
        {
            return;
        }

        // Calculate push direction from move direction,
        // we only push objects to the sides never up and down
        Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);
        // Linear plus angular speed: a body moving at 0.3 and spinning at 0.3 scores 0.6, which is
        // too fast for a sharp item to be shoved.
        float speed = body.velocity.magnitude + body.angularVelocity.magnitude;
        // Apply the push
        if (body.tag.Contains("Exploder") && !body.GetComponent<Item>() || body.gameObject.layer == 8 || body.gameObject.layer == 9)
        {
            body.velocity = transform.forward * 10;
            Achievements.Get.SetAchievement("ACH_HEADKICK");
        }
        else
        {
            Item it = body.gameObject.GetComponent<Item>();
            if (!it)
                body.velocity = pushDir * 2;
            else
                if (it.type == Item.ItemType.Sharp || it.type == Item.ItemType.Pointed)
                {

                    if (speed < 0.5f || body.IsSleeping())
                        body.velocity = pushDir * 2;
                }
                else
                    body.velocity = pushDir * 2;
        }
    }
    bool CheckForDoors(ControllerColliderHit hit)
    {
        // Only doors whose openDir is 0 are handled here. OpenClose runs on every such hit, while
        // the hand-reach animation starts only if one is not already playing.
        if (hit.collider.transform.GetComponent<Item>() && hit.collider.transform.GetComponent<Item>().type == global::Item.ItemType.Door && (hit.collider.transform.GetComponent<Item>().openDir==0))
        {
            if (!grabAnim)
            {
                StartCoroutine(GrabAnim(hit));
            }
            hit.collider.transform.GetComponent<Item>().OpenClose(transform);
            return true;
            
        }
        return false;
    }
    public Transform rTargetObj;
    public Transform lTargetObj;

    /// <summary>
    /// Blend weights for OnAnimatorIK, where 0 turns a limb's IK off. GrabAnim drives ikWeight, and
    /// the other weights and targets are public for other code to set.
    /// </summary>
    public float ikWeight = 0;
    public float likWeight = 0;
    public float ikfeetWeight = 0;

  

    public Quaternion rFootRot;
    public Quaternion lFootRot;
    public Vector3 lFootPos = Vector3.zero;
    public Vector3 rFootPos = Vector3.zero;

    public Vector3 rTargetPos = Vector3.zero;
    public Vector3 lTargetPos = Vector3.zero;
    public Quaternion rTargetRot = Quaternion.identity;
    public Quaternion lTargetRot = Quaternion.identity;

    /// <summary>
    /// A hand with a target object follows both its position and rotation. Without one, only the
    /// stored position is used. Foot IK applies the stored positions and rotations to both feet
    /// with one shared weight.
    /// </summary>
    void OnAnimatorIK()
    {


        Animator anim = GetComponent<Animator>();
        if (ikWeight > 0)
        {
            if (rTargetObj)
            {
                anim.SetIKPosition(AvatarIKGoal.RightHand, rTargetObj.transform.position);
                anim.SetIKRotation(AvatarIKGoal.RightHand, rTargetObj.transform.rotation);
                anim.SetIKRotationWeight(AvatarIKGoal.RightHand, ikWeight);
            }
            else
            {
                anim.SetIKPosition(AvatarIKGoal.RightHand, rTargetPos);
            }
            anim.SetIKPositionWeight(AvatarIKGoal.RightHand, ikWeight);
        }
        if (likWeight > 0)
        {
            if (lTargetObj)
            {
                anim.SetIKPosition(AvatarIKGoal.LeftHand, lTargetObj.transform.position);
                anim.SetIKRotation(AvatarIKGoal.LeftHand, lTargetObj.transform.rotation);
                anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, likWeight);
               
            }
            else
            {
                anim.SetIKPosition(AvatarIKGoal.LeftHand, lTargetPos);
            }
            anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, likWeight);
        }
        if (ikfeetWeight > 0)
        {
            
            anim.SetIKPosition(AvatarIKGoal.LeftFoot, lFootPos);
            anim.SetIKPosition(AvatarIKGoal.RightFoot, rFootPos);
            anim.SetIKRotation(AvatarIKGoal.LeftFoot, lFootRot);
            anim.SetIKRotation(AvatarIKGoal.RightFoot, rFootRot);
            anim.SetIKPositionWeight(AvatarIKGoal.LeftFoot, ikfeetWeight);
            anim.SetIKPositionWeight(AvatarIKGoal.RightFoot, ikfeetWeight);
            anim.SetIKRotationWeight(AvatarIKGoal.LeftFoot, ikfeetWeight);
            anim.SetIKRotationWeight(AvatarIKGoal.RightFoot, ikfeetWeight);
        }
    }
    bool grabAnim = false;
    /// <summary>
    /// Raises animator layer 1 over about a third of a second and lowers it over half a second. The
    /// right hand is pulled toward a point half a unit along the door's negative right axis from
    /// its center and 0.2 back along the move direction. ikWeight peaks at only 0.05, so the pull
    /// is slight.
    /// </summary>
    IEnumerator GrabAnim(ControllerColliderHit other)
    {
        grabAnim = true;
        float layer = 0;
        while (layer < 1)
        {
            layer += Time.deltaTime*3;
            rTargetPos = other.collider.bounds.center - other.transform.right * 0.5f - other.moveDirection * 0.2f;
            ikWeight = layer * 0.05f;
            GetComponent<Animator>().SetLayerWeight(1, layer);
            yield return null;
        }
        while (layer > 0)
        {
            layer -= Time.deltaTime*2;
            rTargetPos = other.collider.bounds.center - other.transform.right * 0.5f - other.moveDirection * 0.2f;
            ikWeight = layer * 0.05f;
            GetComponent<Animator>().SetLayerWeight(1, layer);
            yield return null;
        }
        GetComponent<Animator>().SetLayerWeight(1, 0);
        grabAnim = false;
    }


    IEnumerator GrabAnim(Vector3 pos)
    {
        grabAnim = true;
        float layer = 0;
        while (layer < 1)
        {
            layer += Time.deltaTime * 3;
            rTargetPos = pos;
            ikWeight = layer * 0.05f;
            GetComponent<Animator>().SetLayerWeight(1, layer);
            yield return null;
        }
        while (layer > 0)
        {
            layer -= Time.deltaTime * 2;
            rTargetPos = pos;
            ikWeight = layer * 0.05f;
            GetComponent<Animator>().SetLayerWeight(1, layer);
            yield return null;
        }
        GetComponent<Animator>().SetLayerWeight(1, 0);
        grabAnim = false;
    }


    /// <summary>
    /// Unlike the hit handler, this pushes any non-kinematic body at twice the horizontal move
    /// direction, with no door, enemy or item checks.
    /// </summary>
    void OnControllerColliderStay(ControllerColliderHit hit)
    {
        Rigidbody body = hit.collider.attachedRigidbody;

        // no rigidbody
        if (body == null || body.isKinematic)
            return;

        // Calculate push direction from move direction,
        // we only push objects to the sides never up and down
        Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);

        // Apply the push
        body.velocity = pushDir * 2;
    }

    int murderCounter = 0;
    float murdertimer = 0;
    float nextMusic = 0;

    /// <summary>
    /// Each kill adds to a combo that expires 10 seconds after the last one and grants 40 mana.
    /// Kills 2, 3 and 4 in a combo give 20, 40 and 100 bonus experience with voice lines and
    /// achievements. From the second kill on, the logger gets as many bonus-kill entries as the
    /// combo count, so a triple kill logs 2 plus 3, which is 5.
    /// </summary>
    public void Murder(Vector3 pos)
    {
        murderCounter++;
        ExtraMana();
        // The death music restarts only after the length of HudSnd_Killmusic has passed since it
        // last started.
        if (Time.time > nextMusic)
        {
            Audio.Get.HudMusic(Audio.Get.HudSnd_Death);
            MusicManager.Get.StopAll();
            nextMusic = Time.time + Audio.Get.HudSnd_Killmusic.length;
        }
        switch (murderCounter)
        {
            case 2: //double kill
                Debug.Log("Double kill");
                pSkills.AddExp(20);
                Audio.Get.HudSound(Audio.Get.vo_DoubleKill, 2, 0.5f);
                MainGame.Get.LeftText("DOUBLE KILL \n +20exp");
                Achievements.Get.SetAchievement("ACH_DOUBLEKILL");
                break;
            case 3:
                pSkills.AddExp(40);
                Audio.Get.HudSound(Audio.Get.vo_TripleKill, 2, 1);
                MainGame.Get.LeftText("TRIPLE KILL \n +40exp");
                Achievements.Get.SetAchievement("ACH_TRIPLEKILL");
                break;
            case 4:
                pSkills.AddExp(100);
                Audio.Get.HudSound(Audio.Get.vo_MultiKill, 2, 1.5f);
                MainGame.Get.LeftText("MULTI KILL \n +100exp");
                Achievements.Get.SetAchievement("ACH_MULTIKILL");
                break;
        }
        if (murderCounter > 1)
        {
            for (int i = 0; i < murderCounter; i++)
            {
                MainGame.Get.logger.LogBonusKill();
            }
        }

        murdertimer = 10f;
        StartCoroutine(MurderSeq(5f, pos));
    }

    string detectionText = string.Empty;

    Color detectionColor=Color.red;
    float nextDetection = 1f;
    AudioSource detectionSource;
    /// <summary>
    /// Meant to be called each frame while the player is being observed. It fills the meter by 1
    /// per second, or 1.25 while running, against DetectionIndicator's drain, and returns true once
    /// the meter has been clamped to exactly 1. The meter then resets and further detection is
    /// blocked for the given time. During level-up or lifeline animations it blocks for 5 seconds
    /// instead.
    /// </summary>
    public bool DetectionComing(Color col,string text= "DETECTCION",float timer = 3)
    {
        if (nextDetection > Time.time)
            return false;
        if (levelupping || lifelining)
        {
            nextDetection = Time.time + 5;
            return false;
        }
        detectionText = text;
        detectionColor = col;
        // The looping violin gets its own AudioSource, added on demand. DetectionIndicator stops
        // and removes it once the meter empties or fills.
        if (detectionSource == null)
        {
            detectionSource = gameObject.AddComponent<AudioSource>();
        }
        if (detectionSource && !detectionSource.isPlaying)
        {
            detectionSource.enabled = true;
            detectionSource.clip = Audio.Get.HudSnd_DetectionViolin;
            detectionSource.loop = true;
            detectionSource.Play();
        }
        startDetecting = true;
        if (gettingDetected == 1)
        {
             gettingDetected = 0f;
            nextDetection = Time.time + timer;
            
            return true;
        }

        if (running)
        {   //running raises detection times
            gettingDetected += Time.deltaTime*0.25f;
        }
        gettingDetected += Time.deltaTime;
        return false;
    }

    /// <summary>
    /// Maxes the seen level. DetectionCounters then holds it for 1 second and steps it down.
    /// </summary>
    public void PlayerSeen()
    {
        Detected = true;
        detectCounter = 1;
        SeeLevel = 5;
    }

    public void PlayerHeard()
    {
        Heard = true;
        soundCounter = 1;
        SoundLevel = 5;
    }
 

    /// <summary>
    /// True only during the one-second counter after PlayerHeard, before the level starts stepping
    /// down.
    /// </summary>
    public bool isSoundEmit()
    {
        if (soundCounter > 0)
            return true;
        return false;
    }

    /// <summary>
    /// Marks the player as a murderer for the given time, 5 seconds from Murder, awards 20
    /// experience with floating text at the kill position, and restarts the music manager at the
    /// end.
    /// </summary>
    IEnumerator MurderSeq(float time,Vector3 pos)
    {
        
        isMurder = true;
        int points = 20;
        MainGame.Get.WorldText("MURDER", pos, 3, 2, Color.red);
        Audio.Get.HudSound(Audio.Get.HudSnd_OK,0.5f,2);
        MainGame.Get.WorldText(points + "xp", pos, 3, 2, Color.red,2);
        pSkills.AddExp(points);        
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        isMurder = false;
        MusicManager.Get.Play();
    }

    public bool GetGameOver { get { return gameOver; } }
    bool gameOver = false;
    /// <summary>
    /// The gameOver flag makes this a one-time latch: later calls do nothing, and nothing in this
    /// class clears it.
    /// </summary>
    public void GameOver()
    {
        if (!gameOver)
        {
            gameOver = true;
            StartCoroutine("Gameover", 5);
        }
    }
    public void GameOver(float time)
    {
        if (!gameOver)
        {
            gameOver = true;
            StartCoroutine("Gameover", time);
        }
    }
    /// <summary>
    /// Clears the target, shows the game-over text, red screen and flatline, freezes movement, and
    /// waits the given scaled time before loading the profile's last save.
    /// </summary>
    IEnumerator Gameover(float time)
    {
        TargetedObject = null;
        SetScreenText("GAME OVER");
        CamEffects.Get.RedScreen(time);
        Audio.Get.HudSound(Audio.Get.HudSnd_Lifeline_flatline);
        if (GetComponent<PlayerMovement>())
        {
            GetComponent<PlayerMovement>().StopMovement(true);
        }
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        MainGame.Get.saves.LoadGame(MainGame.Get.SelectedProfile.data.LastSave);
    }
    /// <summary>
    /// Does nothing unless the Tricycle property is set. It disables the tricycle's Item, lowers
    /// drag on every player rigidbody, and joins each hand bone to the tricycle in both directions
    /// and to its forearm. The hand joints break at a force or torque of 15, so a modest jolt
    /// separates rider and tricycle, which is then made fully dynamic.
    /// </summary>
    public void AttachToCycle()
    {
        if (Tricycle)
        {
            Tricycle.GetComponent<Item>().enabled = false;

            Tricycle tri = Tricycle.gameObject.GetComponent<Tricycle>();
            Animator playerAnimator = gameObject.GetComponent<Animator>();
            if (tri && playerAnimator)
            {

                tri.SetFalling();
                Rigidbody[] allrbs = Get.gameObject.GetComponentsInChildren<Rigidbody>();
                foreach (Rigidbody rb in allrbs)
                {
                    rb.drag = 0.4f;
                    rb.angularDrag = 0.2f;
                }
                Transform lhand = playerAnimator.GetBoneTransform(HumanBodyBones.LeftHand);
                Tricycle.gameObject.layer = LayerMask.NameToLayer("Default");
                if (lhand)
                {
                    FixedJoint handToBike = lhand.gameObject.AddComponent<FixedJoint>();
                    handToBike.anchor = tri.lhandpos.position;
                    handToBike.connectedBody = tri.rigidbody;
                    handToBike.breakForce = 15f;
                    handToBike.breakTorque = 15f;
                    FixedJoint armToHand = lhand.parent.gameObject.AddComponent<FixedJoint>();
                    armToHand.connectedBody = lhand.rigidbody;
                    armToHand.anchor = lhand.position;
                    FixedJoint bikeToHand = Tricycle.gameObject.AddComponent<FixedJoint>();
                    bikeToHand.anchor = tri.lhandpos.position;
                    bikeToHand.connectedBody = lhand.rigidbody;
                    bikeToHand.breakForce = 15f;
                    bikeToHand.breakTorque = 15f;
                }

                Transform rhand = playerAnimator.GetBoneTransform(HumanBodyBones.RightHand);
                if (rhand)
                {
                    FixedJoint handToBike = rhand.gameObject.AddComponent<FixedJoint>();
                    handToBike.anchor = tri.rhandpos.position;
                    handToBike.connectedBody = tri.rigidbody;
                    handToBike.breakForce = 15f;
                    handToBike.breakTorque = 15f;
                    FixedJoint armToHand = rhand.parent.gameObject.AddComponent<FixedJoint>();
                    armToHand.connectedBody = rhand.rigidbody;
                    armToHand.anchor = rhand.position;
                    FixedJoint bikeToHand = Tricycle.gameObject.AddComponent<FixedJoint>();
                    bikeToHand.anchor = tri.rhandpos.position;
                    bikeToHand.connectedBody = rhand.rigidbody;
                    bikeToHand.breakForce = 15f;
                    bikeToHand.breakTorque = 15f;
                }
            }
            if (Tricycle.rigidbody)
            {
                Tricycle.rigidbody.isKinematic = false;
                Tricycle.rigidbody.constraints = RigidbodyConstraints.None;
                Tricycle.rigidbody.WakeUp();
            }
        }
    }

    /// <summary>
    /// Switches between animated and physics bodies. Rigidbodies with a Strap keep their kinematic
    /// state. The character controller is turned off while ragdolled, so it does not fight the
    /// bones.
    /// </summary>
    public void SetRagdoll(bool on = true)
    {
        raggy = on;
        // Animation and movement are switched off while ragdolled, so the Animator does not
        // overwrite the physics pose.
        ToggleComponents(!on);
        ragdoll.ragdolled = on;
        // Any selected item is dropped, and the tricycle state is cleared further down.
        SelectedItem = null;
        Rigidbody[] parts = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody p in parts)
        {
            if (!p.GetComponent<Strap>())
            {
                p.isKinematic = !on;
            }
        }
        CharacterController c = gameObject.GetComponent<CharacterController>();
        if (c)
        {
            
            c.enabled = !on;
        }
        cycling = false;
    }    
    /// <summary>
    /// Needs a targeted climbable object. The angle is between the object's forward axis and the
    /// direction from the object to the player. Climbing up, for an object higher than the player,
    /// needs an angle under 90 degrees, meaning the player stands on the forward side. Climbing
    /// down needs more than 90 degrees; otherwise "WRONG SIDE!" is shown.
    /// </summary>
    public void Climb()
    {
        if (!Player.Get.TargetedObject)
            return;

            if (!climbing)
            {
                Vector3 vectoLook = transform.position - Player.Get.TargetedObject.position;
                float angl = Vector3.Angle(Player.Get.TargetedObject.forward, vectoLook);

                Debug.Log("Climb NOW!" + angl);
                bool climbup=false;
                if (Player.Get.TargetedObject.position.y > Player.Get.transform.position.y)
                {
                    climbup = true;
                  
                }
                if( climbup )
                {
                    if( Mathf.Abs(angl) >= 90)
                    {
                        Debug.Log(angl);
                        SetScreenText("WRONG SIDE!");
                        Audio.Get.HudSound(Audio.Get.HudSnd_Incorrect);
                        return;
                    }
                }
                else
                if (Mathf.Abs(angl) <= 90)
                {
                    Debug.Log(angl);
                    SetScreenText("WRONG SIDE!");
                    Audio.Get.HudSound(Audio.Get.HudSnd_Incorrect);
                    return;
                }
                    Player.Get.cycling = false;

                if (climbup)
                    StartCoroutine(ClimbSeq(Player.Get.TargetedObject, true));
                else
                    StartCoroutine(ClimbSeq(Player.Get.TargetedObject, false));
            }

    }
    /// <summary>
    /// Blocks item pushing for 5 seconds and removes PlayerMovement for the duration. Climbing down
    /// swaps the object's Start and Target children. The player walks to within 0.1 units of the
    /// object, on the floor plane, for up to 3 seconds, turns against the object's forward axis,
    /// and the climb animation is matched onto the end child.
    /// </summary>
    IEnumerator ClimbSeq(Transform obj, bool climb)
    {
        Player.Get.GetComponent<ItemHandler>().nextPush = Time.time + 5;
        climbing = true;
        Transform jumpTarget = obj.FindChild("Target");
        Transform startTarget = obj.FindChild("Start");
        if (!climb)
        {
            jumpTarget = obj.FindChild("Start");
            startTarget = obj.FindChild("Target");
        }
        float jdist = Vector3.Distance(jumpTarget.transform.position, transform.position);
        float sdist = Vector3.Distance(startTarget.transform.position, transform.position);
        Audio.Get.HudSound(Audio.Get.HudSnd_Ladder);
        Destroy(GetComponent<PlayerMovement>());

        Animator animator = GetComponent<Animator>();
        CharacterController controller = GetComponent<CharacterController>();
        animator.applyRootMotion = true;
        float exitTimer = 3;
        animator.SetFloat("Speed", 1);

        while (Vector2.Distance((transform.position).xz(), (obj.transform.position).xz()) > 0.1f && exitTimer > 0)
        {
            exitTimer -= Time.deltaTime;
            transform.LookAt(new Vector3(obj.transform.position.x, transform.position.y, obj.transform.position.z));
            // Moves at one unit per second, since forward is a unit vector, while the player keeps
            // turning toward the object.
            controller.Move(transform.forward*Time.deltaTime);
            yield return null;
        }
        transform.LookAt(new Vector3(obj.transform.position.x, transform.position.y, obj.transform.position.z) - obj.transform.forward);
        if (!climb)
        {
            transform.position = startTarget.position - transform.forward * 0.3f;
        }
        int strhash = Animator.StringToHash("Climb");
        if (!climb)
        {
            strhash = Animator.StringToHash("Climbdown");
        }
        animator.CrossFade(strhash, 0.5f);
        yield return new WaitForSeconds(0.5f);
        // Matches the root onto the end point between 30% and 78% of the clip's normalized time,
        // with full position and rotation weight.
        animator.MatchTarget(jumpTarget.transform.position, jumpTarget.rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one,1), 0.3f, 0.78f);
        if (climb)
        {
            while (animator.IsInTransition(0) || animator.GetCurrentAnimatorStateInfo(0).IsName("Climb"))
            {
                yield return null;
            }
        }
        else
        {
            while (animator.IsInTransition(0) || animator.GetCurrentAnimatorStateInfo(0).IsName("Climbdown"))
            {
                yield return null;
            }
        }
        animator.SetFloat("Speed", 0);
        animator.SetFloat("Strafe", 0);
        // PlayerMovement is added back disabled for half a second, then enabled unless mind
        // control is active.
        if (!gameObject.GetComponent<PlayerMovement>())
        {
            gameObject.AddComponent<PlayerMovement>();
        }
        gameObject.GetComponent<PlayerMovement>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        if (gameObject.GetComponent<PlayerMovement>())
        {
            if (!Player.Get.MindContrlling)
                gameObject.GetComponent<PlayerMovement>().enabled = true;
            animator.applyRootMotion = false;
        }
        climbing = false;
    }

    public void ToggleComponents(bool on)
    {
        PlayerMovement m = gameObject.GetComponent<PlayerMovement>();
        if (m)
        {
            m.enabled = on;
        }
        Animator a = gameObject.GetComponent<Animator>();
        if (a)
        {
            a.enabled = on;
        }
    }
    /// <summary>
    /// Spawns two detonator blasts of size 2, one at the right hand and one at the target point,
    /// each with a Destroy component, and reaches the right hand toward the point.
    /// </summary>
    public void UseAnim(Vector3 pos)
    {
        GameObject handBlast = new GameObject("Effect");
        handBlast.transform.position = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand).position;
        handBlast.AddComponent<Detonator>().size = 2;
        handBlast.GetComponent<DetonatorHeatwave>().zOffset = 0;
        GameObject targetBlast = new GameObject("Effect");
        targetBlast.transform.position = pos;
        targetBlast.AddComponent<Detonator>().size = 2;
        targetBlast.GetComponent<DetonatorHeatwave>().zOffset = 0;
        handBlast.AddComponent<Destroy>();
        targetBlast.AddComponent<Destroy>();
        StartCoroutine(GrabAnim(pos));
    }

    bool slow = false;

    /// <summary>
    /// Ignored while any time effect runs or while paused, since pause sets the scale to 0.00001,
    /// below the 0.001 guard.
    /// </summary>
    public void SlowMotion()
    {
        if (!slow)
            if (Time.timeScale > 0.001f)
                StartCoroutine(SlowMotion(0.5f));
    }
    /// <summary>
    /// Calling while a time effect runs only clears slow, which ends the pause or super-slow loops.
    /// SlowMotion's loop does not watch the flag and keeps its own timer.
    /// </summary>
    public void PauseMotion()
    {
        if (slow)
        {
            slow = false;
        }
        else
            if (!slow)
                if (Time.timeScale > 0.001f)
                    StartCoroutine(PauseMotionSeq());
    }
    public void SuperSlowMotion(float mult)
    {
        if (slow)
        {
            slow = false;
        }
        else
            if (!slow)
                if (Time.timeScale > 0.001f)
                    StartCoroutine(SuperSlowMotionSQ(mult));
    }
    IEnumerator SuperSlowMotionSQ(float time)
    {
        slow = true;
        Time.timeScale = time;
        // Scaling the physics step with timeScale keeps the number of physics steps per real
        // second the same: at 0.5 the step becomes 0.01.
        Time.fixedDeltaTime = 0.02f * Time.timeScale;

        while (slow)
        {
            yield return null;
        }
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        slow = false;
    }
    IEnumerator SlowMotion(float time)
    {
        slow = true;
        Time.timeScale = 0.2f;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        // Time.deltaTime is scaled, so 0.5 seconds of game time at 0.2 speed lasts about 2.5 real
        // seconds.
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        slow = false;
    }

    IEnumerator PauseMotionSeq()
    {
        Debug.Log("Pause starting");
        slow = true;
        Time.timeScale = 0.00001f;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        while (slow)
        {
            yield return null;
        }
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        slow = false;
        Debug.Log("Pause ending");
    }

    AudioSource stepSource;

    /// <summary>
    /// Step.
    /// </summary>
    public void Step()
    {
        // Runs for each footstep, skipping when riding the tricycle or when the controller moves
        // slower than 0.1.
        if (!MainGame.Get || !Player.Get || Player.Get.cycling)
            return;
        if (Mathf.Abs(GetComponent<CharacterController>().velocity.magnitude)<0.1f)
            return;
        if (!stepSource) {
            // The step source is created once, with linear rolloff that is silent beyond 10 units.
            stepSource = gameObject.AddComponent<AudioSource> ();
            stepSource.maxDistance = 10;
            stepSource.rolloffMode = AudioRolloffMode.Linear;
        }
        stepSource.volume = 0.25f;
        // The ray starts one unit above the feet and points down. Among mesh and terrain hits, the
        // highest point becomes the floor. No floor is picked during an Animator transition, so
        // that step is silent.
        RaycastHit[] hits = Physics.RaycastAll(new Ray(transform.position+transform.up, -transform.up * 2), FloorLayer);
        if (hits.Length > 0)
        {
            RaycastHit? floor=new RaycastHit?();
            Animator anim = gameObject.GetComponent<Animator>();
            if(!anim)
                return;
            if (!anim.IsInTransition(0))
                foreach (RaycastHit h in hits)
                {
                    if (h.collider.GetType() == typeof(MeshCollider) || h.collider.GetType() == typeof(TerrainCollider))
                    {
                        if (floor.HasValue)
                        {
                            if (h.point.y > floor.Value.point.y)
                                floor = h;
                            else
                                continue;
                        }
                        else
                            floor = h;
                    }
                }
            if (floor.HasValue)
            {
                Mesh m = null;
                if (floor.Value.collider.GetType() == typeof(MeshCollider))
                    m = (floor.Value.collider as MeshCollider).sharedMesh;
                if (m)
                {
                    int curIndex = 0;

                    // triangleIndex times 3 is an offset into the mesh's index list, and submeshes
                    // occupy consecutive ranges of it. Example: if submesh 0 has 300 indices and
                    // triangle 120 is hit, offset 360 falls in submesh 1, whose material picks the
                    // sound.
                    for (int i = 0; i < m.subMeshCount; i++)
                    {
                        int ti = floor.Value.triangleIndex * 3;
                        if (curIndex <= ti && ti < curIndex + m.GetTriangles(i).Length)
                        {
                            stepSource.clip = Audio.Get.getStepSound(floor.Value.collider.renderer.sharedMaterials[i]);
                            stepSource.Play();
                            break;
                        }
                        curIndex += m.GetTriangles(i).Length;
                    }
                }
                else if (floor.Value.collider as TerrainCollider)
                {
                    TerrainData terrainMain = (floor.Value.collider as TerrainCollider).terrainData;
                    if (terrainMain != null)
                    {

                        // Converts the hit point to alphamap cells relative to the terrain origin:
                        // 50 units into a 100-unit terrain with a 512-cell alphamap gives 256,
                        // minus 1, which is 255.
                        int tx = Mathf.RoundToInt((floor.Value.point.x - floor.Value.collider.transform.position.x) / terrainMain.size.x * terrainMain.alphamapWidth) - 1;

                        int ty = Mathf.RoundToInt((floor.Value.point.z - floor.Value.collider.transform.position.z) / terrainMain.size.z * terrainMain.alphamapHeight) - 1;


                        float[,,] splatmapData = terrainMain.GetAlphamaps(tx, ty, 1, 1);
                        float maxAlpha = 0;
                        Texture2D maxTexture = null;
                        // The texture layer with the greatest blend weight at that cell picks the
                        // sound. Terrain steps use the effects volume instead of the fixed 0.25.
                        for (int i = 0; i < terrainMain.alphamapLayers; i++)
                        {
                            if (splatmapData[0, 0 , i] > maxAlpha)
                            {


                                maxAlpha = splatmapData[0, 0 , i];

                                maxTexture = terrainMain.splatPrototypes[i].texture;

                            }
                        }
                        if (maxTexture != null)
                        {
                            stepSource.clip = Audio.Get.getStepSound(maxTexture);
                            stepSource.volume=MainGame.Get.SelectedProfile.options.a_sfxvolume;
                            stepSource.Play();
                        }

                    }
                }
            }

        }


        // Unless sneaking, each collider within 3 units on the enemy hearing mask sends
        // SoundPlayed to its root object. A root with several such colliders is told several
        // times.
        if (!sneaking)
        {
            var blist = Physics.OverlapSphere(transform.position, 3f, MainGame.Get.EnemyHearMask.value);
            foreach (var a in blist)
            {
                a.transform.root.SendMessage("SoundPlayed", this.transform, SendMessageOptions.DontRequireReceiver);
            }
        }
    }


	/// <summary>
	/// Heard and Detected are the flags for the ear and eye indicators. The counters and levels
	/// drive their timed decay in DetectionCounters, and SeeLevel is also forced to -1 during
	/// invisibility.
	/// </summary>
	public bool Heard = false;
	public float soundCounter = 0;
	public int SoundLevel = 0;
	public bool Detected = false;
	public int SeeLevel = 0;
	public float detectCounter = 0;
	private float detectAreaCounter = 0;
	private float combatTimer = 0;
	private float endAction = 0;

    /// <summary>
    /// Saved and loaded with the player data. LifeLineEffect takes one away, and the item-hit
    /// overload without a collision checks it.
    /// </summary>
    public int Lifelines;
    public bool sneaking = false;
    public bool running = false;

    /// <summary>
    /// Many actions clear cycling: damage, climbing, ragdoll, level-up and the memory-erase
    /// effects. Step stays silent while it is set.
    /// </summary>
    public bool cycling = false;
    public bool FoundCycle = false;


    public bool invisible = false;
    public bool heatVision = false;

	private Ragdoll ragdoll;
    public bool detectionArea = false;

    public float Detectionflashtimer = 0;

    public bool UsingTelek;

    /// <summary>
    /// While set, target distances are measured from mindControlled, LifeLine ends the control, and
    /// climbing does not re-enable PlayerMovement.
    /// </summary>
    public bool MindContrlling;
    public EnemyScript mindControlled;

    public float screenTextTimer;



    /// <summary>
    /// A single shared object that SavePlayer overwrites in place, so code holding a reference to
    /// it sees each new save.
    /// </summary>
    public PlayerData data = new PlayerData();
    [HideInInspector]
    public bool isMurder = false;
    [HideInInspector]
    public bool isSuspect = false;
    [HideInInspector]
    public bool isAction = false;
    public bool Busted=false;
    public Transform pickupTransLeft;
    public Transform pickupTransRight;
 
    /// <summary>
    /// Mirrors the last SetRagdoll call. While set, StuckCheck is skipped and Update only checks
    /// for falling.
    /// </summary>
    [HideInInspector]
    public bool raggy=false;
	public LayerMask FloorLayer;
    public bool climbing;

}
