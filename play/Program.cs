// The start: does the host's part. It registers the levels, builds the Menu level's objects as the
// scene holds them (art is a blank placeholder), runs the engine stand-in's frame loop and feeds it
// the commands typed on standard input, printing what the screen shows after each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program {
    public static readonly string[] Levels = {
        "Menu", "Tutorial",
        "Chapter01_Level01", "Chapter01_Level02", "Chapter01_Level03", "Chapter01_Level04", "Chapter01_Level05",
        "Chapter02_Level01", "Chapter02_Level02", "Chapter02_Level03", "Chapter02_Level04", "Chapter02_Level05",
    };

    public static int Main(string[] args) {
        int i = Array.IndexOf(args, "--data");
        string data = Path.GetFullPath(i >= 0 && i + 1 < args.Length ? args[i + 1] : "data");
        Directory.CreateDirectory(data);
        Engine.DataPath = data;
        Screen.SetResolution(1280, 720, false);
        RegisterLevels();
        Engine.LoadLevelNow(0);
        Engine.Frame();
        PrintScreen();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
            line = line.Trim();
            if (line.Length == 0) continue;
            Console.WriteLine("> " + line);
            if (!Command(line)) continue;
            PrintScreen();
        }
        return 0;
    }

    // The project's settings: the level list, the input settings' one virtual button that the
    // scripts read by name, and the collision matrix's pair that lets a thrown item (ItemHandler
    // puts it on ThrowLayer) leave the player.
    public static void RegisterLevels() {
        Input.SetButton("Drop", KeyCode.X);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Lucius"), LayerMask.NameToLayer("ThrowLayer"));
        for (int l = 0; l < Levels.Length; l++) Engine.RegisterLevel(l, Levels[l], l == 0 ? (Action)Scenes.BuildMenu : Scenes.BuildLevel);
    }

    // Runs one command and the frames after it; false for an unknown command.
    static bool Command(string line) {
        string[] w = line.Split(new[] { ' ' }, 2);
        string arg = w.Length > 1 ? w[1].Trim() : "";
        int n;
        switch (w[0].ToLowerInvariant()) {
            case "click": if (!GUIRecorder.Click(arg) && !Click3D(arg)) { Console.WriteLine("nothing to click: " + arg); return false; } break;
            case "key": Input.Press(Key(arg)); break;
            case "hold": Input.Hold(Key(arg)); break;
            case "release": Input.Release(Key(arg)); break;
            case "type": { string[] p = arg.Split(new[] { ' ' }, 2); if (!int.TryParse(p[0], out n) || !GUIRecorder.Type(n, p.Length > 1 ? p[1] : "")) { Console.WriteLine("no text field " + p[0]); return false; } break; }
            case "set": { string[] p = arg.Split(' '); if (p.Length < 2 || !int.TryParse(p[0], out n) || !GUIRecorder.Set(n, p[1])) { Console.WriteLine("no toggle or slider " + p[0]); return false; } break; }
            case "mouse": { string[] p = arg.Split(' '); float x, y; if (p.Length < 2 || !float.TryParse(p[0], out x) || !float.TryParse(p[1], out y)) { Console.WriteLine("mouse X Y"); return false; } Input.SetMousePosition(new Vector3(x, Screen.height - y, 0f)); break; }
            case "wait": Engine.Run(int.TryParse(arg, out n) ? n : 1); return true;
            case "quit": Application.Quit(); return false;
            default: Console.WriteLine("commands: click CAPTION, key NAME, hold NAME, release NAME, type N TEXT, set N VALUE, mouse X Y, wait N, quit"); return false;
        }
        Engine.Run(100);
        return true;
    }

    static KeyCode Key(string name) {
        KeyCode k = Input.ParseKey(name);
        if (k == KeyCode.None) Console.WriteLine("unknown key: " + name);
        return k;
    }

    // A 3D menu text: the mouse moves to its point on screen and clicks.
    public static bool Click3D(string caption) {
        TextMesh label = UnityEngine.Object.FindObjectsOfType<TextMesh>().FirstOrDefault(t =>
            string.Equals(t.text, caption, StringComparison.OrdinalIgnoreCase) || string.Equals(t.name, caption, StringComparison.OrdinalIgnoreCase));
        if (label == null || Camera.main == null) return false;
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(label.transform.position));
        Engine.Frame();
        Input.PressMouse(0);
        return true;
    }

    static void PrintScreen() {
        Console.Write(GUIRecorder.Describe());
        foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
            if (t.GetComponent<Collider>() != null) Console.WriteLine("[3D] " + t.text);
    }
}

// What each level holds for the scripts to run. Inspector values are set plainly; art is a blank
// placeholder.
public static class Scenes {
    public static void BuildMenu() {
        GameObject cam = Camera();
        cam.AddComponent<AVProWindowsMediaMovie>();

        GameObject main = new GameObject("MainGame");
        main.SetActive(false);
        MainGame game = main.AddComponent<MainGame>();
        main.AddComponent<AVProWindowsMediaMovie>();
        main.AddComponent<Steamworks>();
        // Achievements take Steam's values at Start; the stand-in Steam starts each run with none,
        // so they start before SaveManager, which reads the saved stats over them.
        Achievements achievements = main.AddComponent<Achievements>();
        main.AddComponent<SaveManager>();
        main.AddComponent<VersioIncrement>().Refresh();
        main.AddComponent<LevelLogger>();
        MainMenu mainMenu = main.AddComponent<MainMenu>();
        // Three profile slots and the loading screen's tips, as the scene's inspector holds them.
        mainMenu.profiles.AddRange(new[] { new Profile(), new Profile(), new Profile() });
        mainMenu.Tips.AddRange(new[] { "Enemies notice what is out of place.", "Bodies left in sight raise the alarm.", "Save often." });
        // The shared cries: a blank line of every type, for any voice.
        Audio audio = main.AddComponent<Audio>();
        audio.GenericVoicepack = ScriptableObject.CreateInstance<GenericVoicepack>();
        foreach (GenericVoiceType t in Enum.GetValues(typeof(GenericVoiceType)))
            audio.GenericVoicepack.Voices.Add(new GenericVoicepack.GenericVoices { type = t, lines = { new VoiceLine { clip = (AudioClip)Resources.Load("Voice" + t, typeof(AudioClip)) } } });
        main.AddComponent<MusicManager>();
        main.AddComponent<HUD>();
        main.AddComponent<Cursor>();
        SkillEditor skills = main.AddComponent<SkillEditor>();
        skills.editorEnabled = false;
        skills.skills = SkillTree();
        Child(main, "InputManager").AddComponent<InputManager>();
        // Credits take their rows by the same message as Achievements, so they have their own object.
        Credits credits = Child(main, "Credits").AddComponent<Credits>();
        credits.conn = credits.gameObject.AddComponent<UnityDataConnector>();
        achievements.conn = main.AddComponent<UnityDataConnector>();
        // The layers that the scripts name. The aim ray stops at walls, floors, doors and windows and
        // hits items and enemies; a controlled body's aim leaves out its own bones (Enemy). Walls
        // block sight and voices; the player is hidden by what blocks an enemy's own view check
        // (EnemyScript.Awake); enemies hear on their base layer.
        game.PlayerRaycastMask = LayerMask.GetMask("Default", "Walls", "Floors", "Door", "Window", "Compelling", "RaycastOnly", "EnemyBase", "Enemy");
        game.EnemyRaycastMask = LayerMask.GetMask("Default", "Walls", "Door", "Window", "Compelling", "RaycastOnly", "EnemyBase");
        game.WallsMask = LayerMask.GetMask("Walls");
        game.DetectionMask = LayerMask.GetMask("Default", "Walls", "Floors", "Door");
        game.EnemyHearMask = LayerMask.GetMask("EnemyBase");
        // The colours that locks and their keys are marked with.
        game.KeyColList.AddRange(new[] { Color.red, Color.green, Color.blue, Color.yellow });
        // The prefabs whose clones the code reads components of hold the game's components.
        game.WorldTextObj = Prefab("WorldTextObj", typeof(TextMesh)).gameObject;
        Transform label = Prefab("MissionText", typeof(TextMesh), typeof(MeshRenderer));
        if (label.childCount == 0) Child(label.gameObject, "Dot").AddComponent<MeshRenderer>();
        game.MissionText = label.gameObject;
        // A fire burns and is seen by its trigger; a hard body hit leaves a projected mark; the
        // telekinetic shield is a mesh whose material the code sets.
        game.FireSpawn = Prefab("FireSpawn", typeof(Fire), typeof(BoxCollider));
        game.FireSpawn.collider.isTrigger = true;
        Prefab("WallHit", typeof(Projector));
        game.SkinnedBloodDecal = Prefab("SkinnedBloodDecal", typeof(Edelweiss.DecalSystem.DS_SkinnedDecals));
        game.TelekShieldEffect = Prefab("TelekShieldEffect", typeof(MeshRenderer));
        game.Grabber = Prefab("Grabber", typeof(PickerUpper));
        game.PieTimer = Prefab("PieTimer", typeof(PieTimer), typeof(FollowTargetBoundsCenter)).gameObject;
        game.PieTimer.GetComponent<PieTimer>().RunningClock = true;
        Prefab("NotifyIcon", typeof(FollowTargetBoundsCenter));
        Prefab("MagicParticles", typeof(EffectSettings));
        game.DeathDetector = Prefab("DeathDetector", typeof(DetectableObject));
        game.DeathIcon = Prefab("DeathIcon", typeof(MeshRenderer));
        game.CarryEffect = Prefab("CarryEffect", typeof(MeshRenderer));
        game.ExplosionEffect = Prefab("ExplosionEffect", typeof(ExplosionEffect));
        game.ExploderObjectInstance = Child(main, "Exploder").AddComponent<ExploderObject>();
        FillArt(main);
        credits.LoadFromGoogle();
        achievements.LoadFromGoogle();
        achievements.LoadStats();
        main.SetActive(true);

        GameObject menu = new GameObject("Menu3D");
        Buttons3D buttons = menu.AddComponent<Buttons3D>();
        buttons.TitleText = Text3D(menu, "TITLE", "", 3f).transform;
        buttons.Play = Text3D(menu, "TEXT_PLAY", "PLAY", 1.5f).transform;
        buttons.Continue = Text3D(menu, "TEXT_CONTINUE", "CONTINUE", 1.5f).transform;
        Text3D(menu, "TEXT_LOAD", "LOAD", 0.5f);
        Text3D(menu, "TEXT_OPTIONS", "OPTIONS", -0.5f);
        Text3D(menu, "TEXT_PROFILES", "PROFILES", -1.5f);
        Text3D(menu, "TEXT_QUIT", "QUIT", -2.5f);
    }

    // A gameplay level holds the camera rig, a floor, the player and the level's mission log; its
    // geometry, enemies and items are not written.
    public static void BuildLevel() {
        GameObject rig = new GameObject("Rotator");
        rig.AddComponent<SmoothFollow>();
        GameObject cam = Camera();
        cam.transform.parent = rig.transform;
        cam.transform.localPosition = new Vector3(0f, 1.5f, -3f);
        cam.AddComponent<CamEffects>();
        cam.AddComponent<AVProWindowsMediaMovie>();
        rig.AddComponent<MouseLook>();

        GameObject floor = new GameObject("Floor");
        floor.layer = LayerMask.NameToLayer("Floors");
        floor.transform.position = new Vector3(0f, -0.05f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(200f, 0.1f, 200f);

        GameObject go = new GameObject("Player");
        go.SetActive(false);
        // The layer the enemies look for the player on.
        go.layer = LayerMask.NameToLayer("Lucius");
        go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { layerCount = 4 };
        CharacterController cc = go.AddComponent<CharacterController>();
        cc.center = new Vector3(0f, 0.9f, 0f);
        cc.height = 1.8f;
        cc.radius = 0.3f;
        go.AddComponent<AudioSource>();
        go.AddComponent<PlayerSkills>();
        go.AddComponent<PlayerInventory>();
        go.AddComponent<PlayerMovement>();
        go.AddComponent<ItemHandler>();
        go.AddComponent<DrawThrowArc>();
        Transform hips = Bone(go.transform, "Hips", new Vector3(0f, 1f, 0f));
        // A ragdoll bone: held by the animation until the body goes limp.
        hips.gameObject.layer = LayerMask.NameToLayer("Ragdoll");
        hips.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.2f);
        hips.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        Transform chest = Bone(hips, "Chest", new Vector3(0f, 0.4f, 0f));
        Transform head = Bone(chest, "Head", new Vector3(0f, 0.3f, 0f));
        head.gameObject.layer = LayerMask.NameToLayer("Ragdoll");
        head.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.25f, 0.25f);
        head.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        Bone(Bone(chest, "RightLowerArm", new Vector3(0.4f, 0f, 0f)), "RightHand", new Vector3(0.25f, 0f, 0f));
        Player player = go.AddComponent<Player>();
        player.FloorLayer = 1 << LayerMask.NameToLayer("Floors");
        // Where an item taken from the inventory is put.
        player.pickupTransRight = Bone(go.transform, "PickupRight", new Vector3(0.3f, 1f, 0.5f));
        player.pickupTransLeft = Bone(go.transform, "PickupLeft", new Vector3(-0.3f, 1f, 0.5f));
        player.LevelUpEffect = Prefab("LevelUpEffect", typeof(Light), typeof(LevelUpEffect));
        player.RespawnSmoke = Prefab("RespawnSmoke");
        FillArt(go);
        go.SetActive(true);

        GameObject missions = new GameObject("MissionLog");
        missions.AddComponent<CutsceneHandler>();
        // Each level leads to the next one in the list.
        missions.AddComponent<MissionLog>().NextLevel = Engine.LevelName(Application.loadedLevel + 1) ?? "";
    }

    static Transform Bone(Transform parent, string name, Vector3 local) {
        Transform bone = Child(parent.gameObject, name).transform;
        bone.localPosition = local;
        return bone;
    }

    // A blank prefab (one asset a name) holding the given components of the game.
    static Transform Prefab(string name, params Type[] components) {
        GameObject go = (GameObject)Resources.Load(name);
        foreach (Type c in components) if (!go.GetComponent(c)) go.AddComponent(c);
        return go.transform;
    }

    static Skill NewSkill(int id, string name, SkillType type, TargetType target, float mana, float cooldown, float x, float y, params int[] parents) {
        Skill s = new Skill { id = id, name = name, type = type, targetType = target, mana = mana, cooldown = cooldown, inUse = true };
        s.myPos = new Vector2(x, y);
        foreach (int p in parents) s.pids.Add(new ParentSkill { id = p });
        return s;
    }

    // The scene's skill tree, in three columns (mental, telekinetic, heat); a skill with parents
    // opens once a parent reaches level 3. Names are the messages the skills send.
    public static List<Skill> SkillTree() {
        Skill mind = NewSkill(4, "Mindcontrol", SkillType.Target, TargetType.Enemy, 20, 5, -2, 0);
        mind.channeling = true;
        Skill invis = NewSkill(9, "Invisibility", SkillType.Self, TargetType.Both, 10, 2, 1, 0);
        invis.channeling = true;
        Skill cremation = NewSkill(15, "Cremation", SkillType.Area, TargetType.Both, 30, 4, 1, 1);
        cremation.skillname = "Cremate";
        Skill objectControl = NewSkill(17, "ObjectControl", SkillType.Target, TargetType.Item, 20, 5, 0, 2, 8);
        objectControl.channeling = true;
        Skill heatVision = NewSkill(20, "HeatVision", SkillType.Self, TargetType.Both, 10, 2, 2, 2, 11);
        heatVision.channeling = true;
        return new List<Skill> {
            NewSkill(1, "Blind", SkillType.Target, TargetType.Enemy, 20, 5, -3, 0),
            NewSkill(2, "Paralyze", SkillType.Target, TargetType.Enemy, 20, 5, -3, 1, 1),
            NewSkill(3, "Rage", SkillType.Target, TargetType.Enemy, 30, 5, -3, 2, 2),
            mind,
            NewSkill(5, "ControlLeap", SkillType.Target, TargetType.MCTarget, 10, 2, -2, 1, 4),
            NewSkill(6, "ControlAttack", SkillType.Passive, TargetType.MCSelf, 0, 1, -2, 2, 4),
            NewSkill(16, "ControlPickup", SkillType.Passive, TargetType.MCSelf, 0, 1, -1, 2, 4),
            NewSkill(21, "ControlUse", SkillType.Passive, TargetType.MCSelf, 0, 1, -1, 3, 4),
            NewSkill(22, "ControlThrow", SkillType.Passive, TargetType.MCSelf, 0, 1, -2, 3, 4),
            NewSkill(7, "Push", SkillType.Target, TargetType.Both, 10, 2, 0, 0),
            NewSkill(8, "Pull", SkillType.Target, TargetType.Both, 10, 2, 0, 1, 7),
            objectControl,
            NewSkill(18, "Blast", SkillType.Target, TargetType.Item, 30, 5, 1, 2, 7),
            NewSkill(19, "Implode", SkillType.Target, TargetType.Item, 30, 5, 1, 3, 18),
            invis,
            cremation,
            NewSkill(10, "FireSoul", SkillType.Passive, TargetType.Both, 0, 1, 2, 0),
            NewSkill(11, "Burn", SkillType.Target, TargetType.Enemy, 40, 10, 2, 1, 10),
            heatVision,
            NewSkill(12, "HeatStroke", SkillType.Target, TargetType.Enemy, 30, 5, 3, 0),
            NewSkill(13, "CardiacArrest", SkillType.Target, TargetType.Enemy, 30, 5, 3, 1, 12),
            NewSkill(14, "ChokePoison", SkillType.Target, TargetType.Enemy, 30, 5, 3, 2, 13),
        };
    }

    static GameObject Camera() {
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // The image effects that the scripts switch on the main camera.
        foreach (Type effect in new[] { typeof(BlurEffect), typeof(Vignetting), typeof(RadialBlur), typeof(ColorCorrectionCurves), typeof(SSAOEffect),
            typeof(SSAOPro), typeof(AmbientObscurance), typeof(AntialiasingAsPostEffect), typeof(CandelaSSRR), typeof(CC_BrightnessContrastGamma) })
            cam.AddComponent(effect);
        return cam;
    }

    static GameObject Child(GameObject parent, string name) {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    // A menu text in front of the camera, with a collider for the mouse ray.
    static GameObject Text3D(GameObject parent, string name, string text, float y) {
        GameObject go = Child(parent, name);
        go.transform.position = new Vector3(0f, y, 10f);
        go.AddComponent<TextMesh>().text = text;
        go.AddComponent<BoxCollider>().size = new Vector3(4f, 0.8f, 0.2f);
        return go;
    }

    // Art the scene would hold: every empty art field of the object's components gets a blank
    // placeholder of its type, every empty clip list of Audio one blank clip, and the main
    // object's effect prefabs a blank prefab.
    static void FillArt(GameObject root) {
        foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>(true))
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
                List<AudioClip> clips = c is Audio ? f.GetValue(c) as List<AudioClip> : null;
                if (clips != null && clips.Count == 0) clips.Add((AudioClip)Resources.Load(f.Name, typeof(AudioClip)));
                bool art = typeof(Texture).IsAssignableFrom(f.FieldType) || typeof(Material).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GUISkin)
                    || f.FieldType == typeof(Font) || f.FieldType == typeof(AudioClip) || f.FieldType == typeof(AnimationClip)
                    || (c is MainGame && (f.FieldType == typeof(GameObject) || f.FieldType == typeof(Transform)));
                if (!art || (UnityEngine.Object)f.GetValue(c) != null) continue;
                f.SetValue(c, f.FieldType == typeof(Transform) ? Prefab(f.Name) : Resources.Load(f.Name, f.FieldType));
            }
    }
}
