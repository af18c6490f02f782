using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A game level as the scene holds it: the main object kept over loads (with the menu, HUD,
/// cursor, skills and the achievements read from the shipped spreadsheet), the level list, and
/// the level's own objects (player, mission log, map, ...).
/// </summary>
public static partial class World
{
    public static readonly string[] Levels = {
        "Menu", "Tutorial",
        "Chapter01_Level01", "Chapter01_Level02", "Chapter01_Level03", "Chapter01_Level04", "Chapter01_Level05",
        "Chapter02_Level01", "Chapter02_Level02", "Chapter02_Level03", "Chapter02_Level04", "Chapter02_Level05",
    };

    /// <summary>Every error and exception the engine logged since Reset.</summary>
    public static readonly List<string> Errors = new List<string>();
    public static readonly List<string> Log = new List<string>();
    static bool listening;
    static readonly string StartFolder = Directory.GetCurrentDirectory();

    /// <summary>
    /// The main object with everything the level scripts find on it, kept over level loads.
    /// </summary>
    public static MainGame NewGame()
    {
        // No movie of an earlier test is left where the game reads them.
        Directory.SetCurrentDirectory(StartFolder);
        string media = Path.Combine(Path.GetDirectoryName(Engine.DataPath), "media");
        if (Directory.Exists(media)) Directory.Delete(media, true);
        Errors.Clear();
        Log.Clear();
        if (!listening)
        {
            listening = true;
            Engine.Logged += line =>
            {
                Log.Add(line);
                if (line.Contains("Exception") || line.StartsWith("Error")) Errors.Add(line);
            };
        }
        MainGame main = NewMain();
        GameObject go = main.gameObject;
        go.AddComponent<MainMenu>().Tips.Add("A tip for the loading screen.");
        go.AddComponent<HUD>();
        go.AddComponent<Cursor>();
        go.AddComponent<SkillEditor>();
        Achievements ach = go.GetComponent<Achievements>();
        ach.conn = go.AddComponent<UnityDataConnector>();
        ach.LoadFromGoogle();
        ach.LoadStats();
        main.WorldTextObj.AddComponent<TextMesh>();
        if (!main.FireSpawn.GetComponent<Fire>()) main.FireSpawn.gameObject.AddComponent<Fire>();
        main.MainSkin = new GUISkin();
        main.MenuSkin = new GUISkin();
        main.InventorySkin = new GUISkin();
        main.MissionText = new GameObject("MissionText");
        main.MissionText.AddComponent<TextMesh>();
        main.MissionText.AddComponent<MeshRenderer>();
        GameObject dot = new GameObject("Dot");
        dot.AddComponent<MeshRenderer>();
        dot.transform.parent = main.MissionText.transform;
        main.MissionText.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(main.MissionText);
        UnityEngine.Object.DontDestroyOnLoad(go);
        return main;
    }

    /// <summary>
    /// Registers the level list with build for the named level, loads it and runs frames until
    /// the menu hands over to the game.
    /// </summary>
    public static void Play(string level, Action build)
    {
        Engine.RegisterLevel(0, "Menu", () => MenuCamera());
        for (int i = 1; i < Levels.Length; i++)
        {
            Engine.RegisterLevel(i, Levels[i], Levels[i] == level ? build : () => NewLevelPlayer());
        }
        Engine.LoadLevelNow(0);
        Engine.Frame();
        for (int i = 0; i < 1000 && MainMenu.Get.state != MainMenu.State.MENU; i++) Engine.Frame();
        Engine.LoadLevelNow(Engine.LevelIndex(level));
        for (int i = 0; i < 300 && MainMenu.Get.state != MainMenu.State.GAME; i++) Engine.Frame();
    }

    static void MenuCamera()
    {
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<AVProWindowsMediaMovie>();
    }

    /// <summary>The player as NewPlayer builds it, its camera with the effects the level gives it.</summary>
    public static Player NewLevelPlayer()
    {
        Player player = NewPlayer();
        Camera.main.gameObject.AddComponent<Vignetting>();
        Camera.main.gameObject.AddComponent<AVProWindowsMediaMovie>();
        return player;
    }

    public static Mission NewMission(string name, params int[] needed)
    {
        return new Mission { name = name, description = name + " done", active = needed.Length == 0, neededMissions = new List<int>(needed) };
    }

    /// <summary>The level's mission log, with a map marker for each mission.</summary>
    public static MissionLog NewMissionLog(params Mission[] missions)
    {
        GameObject go = new GameObject("Missions");
        go.SetActive(false);
        MissionLog log = go.AddComponent<MissionLog>();
        foreach (Mission m in missions)
        {
            GameObject marker = new GameObject(m.name + "_Marker");
            marker.AddComponent<MeshRenderer>();
            marker.AddComponent<MapTarget>();
            m.mapTarget = marker.transform;
        }
        log.Missions.AddRange(missions);
        go.AddComponent<CutsceneHandler>();
        go.SetActive(true);
        return log;
    }

    /// <summary>A trigger zone of the level: a box trigger with its (hidden) zone mesh.</summary>
    public static Trigger NewTrigger(string name, Trigger.TriggerType type, Vector3 at)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.AddComponent<MeshRenderer>();
        Trigger trigger = go.AddComponent<Trigger>();
        trigger.type = type;
        return trigger;
    }

    /// <summary>
    /// The player's controller walks it into a trigger zone.
    /// </summary>
    public static void Enter(Component zone)
    {
        Player.Get.GetComponent<CharacterController>().Move(zone.transform.position - Player.Get.transform.position);
    }

    /// <summary>
    /// Writes the level's movie (a Windows Media header that says how long it runs) where the
    /// game reads it, ./media under the working folder, and its subtitles beside the data
    /// folder. The working folder is moved next to the data folder, so both are one folder.
    /// </summary>
    public static void NewMovie(string file, double seconds, string subtitles)
    {
        string root = Path.GetDirectoryName(Engine.DataPath);
        Directory.SetCurrentDirectory(root);
        string media = Path.Combine(root, "media");
        Directory.CreateDirectory(media);
        byte[] head = new byte[30 + 104];
        new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C").ToByteArray().CopyTo(head, 0);
        new Guid("8CABDCA1-A947-11CF-8EE4-00C00C205365").ToByteArray().CopyTo(head, 30);
        BitConverter.GetBytes((ulong)(seconds * 1e7)).CopyTo(head, 30 + 64);
        File.WriteAllBytes(Path.Combine(media, file + ".wmv.bin"), head);
        File.WriteAllText(Path.Combine(media, file + ".subs"), subtitles);
    }

    /// <summary>
    /// Songs the project keeps under Resources, where the game loads them by name without a
    /// type; the stand-in then hands out these (silent, one-second) clips.
    /// </summary>
    public static void Music(params string[] names)
    {
        foreach (string name in names) Resources.Load(name, typeof(AudioClip));
    }

    /// <summary>
    /// The end boss as its prefab holds it: animator, agent, movement, IK, a ragdoll with a head
    /// bone, its effects, the versions swapped in the fight, and its jump target.
    /// </summary>
    public static BossScript NewBoss(Vector3 at, int mission)
    {
        GameObject go = new GameObject("Isaac");
        go.SetActive(false);
        go.transform.position = at;
        go.AddComponent<Animator>();
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<EnemyMovement>();
        go.AddComponent<CharacterIK>();
        go.AddComponent<Ragdoll>();
        go.AddComponent<BoxCollider>().isTrigger = true;
        Transform hips = Bone(go.transform, "Hips", new Vector3(0, 1, 0));
        Bone(hips, "Head", new Vector3(0, 0.7f, 0)).gameObject.AddComponent<Rigidbody>().isKinematic = true;
        Bone(hips, "LeftFoot", new Vector3(-0.1f, -1, 0));
        Bone(hips, "LeftHand", new Vector3(-0.5f, 0.3f, 0));
        Bone(hips, "RightHand", new Vector3(0.5f, 0.3f, 0));
        BossScript boss = go.AddComponent<BossScript>();
        FillInspector(boss);
        boss.voicepack = ScriptableObject.CreateInstance<Voicepack>();
        boss.MissionToComplete = mission;
        boss.JumpTarget.transform.position = at + new Vector3(0, 0, -5);
        go.SetActive(true);
        return boss;
    }

    /// <summary>
    /// An object thrown at a zone, a fifth of a second's flight before it.
    /// </summary>
    public static void Hit(Component zone, string name, Vector3 velocity)
    {
        GameObject thrown = new GameObject(name);
        thrown.transform.position = zone.transform.position + Vector3.up * 0.4f - velocity * 0.2f;
        thrown.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        thrown.AddComponent<Rigidbody>().velocity = velocity;
    }
}
