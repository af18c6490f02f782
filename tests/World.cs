using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program's levels as the start builds them (the main object, the camera rig, the
/// player, the mission log) and adds what a level's scene holds besides: enemies, items, missions.
/// </summary>
public static partial class World
{
    public static void Reset()
    {
        Engine.Reset();
        Engine.EchoLog = false;
        // Beside the test assembly, so test runs in other worktrees do not share (and delete) it.
        Engine.DataPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "gameplay-components-tests");
        if (Directory.Exists(Engine.DataPath))
        {
            Directory.Delete(Engine.DataPath, true);
        }
        Directory.CreateDirectory(Engine.DataPath);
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
    }

    /// <summary>
    /// Starts the program's levels on the data folder: the Menu level, which builds the main
    /// object, until its menu shows; then the named level as the start builds it, with build
    /// adding the level's own objects. Runs until the menu hands over to the game.
    /// </summary>
    public static MainGame Play(string level, Action build = null)
    {
        NewRun();
        Program.RegisterLevels();
        Engine.RegisterLevel(Engine.LevelIndex(level), level, () => { Scenes.BuildLevel(); if (build != null) build(); });
        Engine.LoadLevelNow(0);
        Engine.Frame();
        for (int i = 0; i < 1000 && MainMenu.Get.state != MainMenu.State.MENU; i++) Engine.Frame();
        Engine.LoadLevelNow(Engine.LevelIndex(level));
        for (int i = 0; i < 300 && MainMenu.Get.state != MainMenu.State.GAME; i++) Engine.Frame();
        return MainGame.Get;
    }

    /// <summary>
    /// A new run of the program: the Steam stand-in keeps its stats in memory for one run only.
    /// </summary>
    static void NewRun()
    {
        typeof(Steamworks).GetProperty("SteamInterface").SetValue(null, null);
    }

    /// <summary>
    /// A blank stand-in asset, for the prefabs that a level's objects are given.
    /// </summary>
    static Transform Asset(string name)
    {
        return (Resources.Load(name) as GameObject).transform;
    }

    /// <summary>
    /// Gives every prefab, clip and clip list that the inspector would fill a blank one.
    /// </summary>
    static void FillInspector(object o)
    {
        foreach (System.Reflection.FieldInfo f in o.GetType().GetFields())
        {
            object v = f.GetValue(o);
            if (f.FieldType == typeof(Transform) && v as Transform == null)
            {
                f.SetValue(o, Asset("Test_" + f.Name));
            }
            else if (f.FieldType == typeof(GameObject) && v as GameObject == null)
            {
                f.SetValue(o, Asset("Test_" + f.Name).gameObject);
            }
            else if (f.FieldType == typeof(AudioClip) && v as AudioClip == null)
            {
                f.SetValue(o, Resources.Load("Test_" + f.Name, typeof(AudioClip)));
            }
            else if (f.FieldType == typeof(List<AudioClip>) && v == null)
            {
                f.SetValue(o, new List<AudioClip>());
            }
        }
    }

    static Transform Bone(Transform parent, string name, Vector3 local)
    {
        GameObject bone = new GameObject(name);
        bone.transform.parent = parent;
        bone.transform.localPosition = local;
        return bone.transform;
    }

    /// <summary>
    /// An enemy as its prefab holds it: animator, agent, EnemyMovement, a humanoid skeleton of
    /// rigidbody bones, and the components that EnemyScript looks up.
    /// </summary>
    public static EnemyScript NewEnemy(string name, Vector3 pos)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = pos;
        go.layer = LayerMask.NameToLayer("EnemyBase");
        go.AddComponent<Animator>();
        go.AddComponent<SkinnedMeshRenderer>();
        go.AddComponent<Hackable>();
        go.AddComponent<BodyGoreHit>();
        go.AddComponent<CharacterController>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<EnemyMovement>();
        Transform hips = Bone(go.transform, "Hips", new Vector3(0, 1, 0));
        Transform spine = Bone(hips, "Spine", new Vector3(0, 0.2f, 0));
        Transform chest = Bone(spine, "Chest", new Vector3(0, 0.2f, 0));
        Transform neck = Bone(chest, "Neck", new Vector3(0, 0.2f, 0));
        Transform head = Bone(neck, "Head", new Vector3(0, 0.1f, 0));
        Bone(head, "Jaw", new Vector3(0, 0, 0.05f));
        Transform rightUpper = Bone(chest, "RightUpperArm", new Vector3(0.2f, 0, 0));
        Transform rightLower = Bone(rightUpper, "RightLowerArm", new Vector3(0.3f, 0, 0));
        Bone(rightLower, "RightHand", new Vector3(0.25f, 0, 0));
        Transform leftUpper = Bone(chest, "LeftUpperArm", new Vector3(-0.2f, 0, 0));
        Transform leftLower = Bone(leftUpper, "LeftLowerArm", new Vector3(-0.3f, 0, 0));
        leftLower.gameObject.AddComponent<HingeJoint>();
        Bone(leftLower, "LeftHand", new Vector3(-0.25f, 0, 0));
        Transform leg = Bone(hips, "RightUpperLeg", new Vector3(0.1f, -0.1f, 0));
        Transform shin = Bone(leg, "RightLowerLeg", new Vector3(0, -0.4f, 0));
        Bone(shin, "RightFoot", new Vector3(0, -0.4f, 0));
        foreach (Transform t in new[] { hips, spine, chest, head, rightUpper, rightLower, leftUpper, leftLower, leg, shin })
        {
            t.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
            t.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            t.gameObject.layer = LayerMask.NameToLayer("Enemy");
        }
        EnemyScript enemy = go.AddComponent<EnemyScript>();
        go.SetActive(true);
        return enemy;
    }

    static void Loop(string name, Vector3 at)
    {
        WaypointContainer loop = new GameObject(name).AddComponent<WaypointContainer>();
        GameObject point = new GameObject(name + "_WP");
        point.transform.position = at;
        loop.Waypoints.Add(point.AddComponent<Waypoint>());
    }

    /// <summary>
    /// A level with two loops, two enemies, a lamp and three missions, the second with two
    /// sub-missions and the third waiting on the second.
    /// </summary>
    public static void BuildSaveLevel()
    {
        Loop("LoopA", new Vector3(0, 0, 40));
        Loop("LoopB", new Vector3(40, 0, 0));
        Usable("Lamp", new Vector3(-5, 0.1f, 0));
        NewEnemy("Jack", new Vector3(0, 0, 0));
        NewEnemy("Bob", new Vector3(10, 0, 0));
        MissionLog log = MissionLog.Get;
        Mission one = new Mission { name = "One", active = true };
        Mission two = new Mission { name = "Two", active = true };
        Mission twoA = new Mission { name = "Two-a", active = true };
        Mission twoB = new Mission { name = "Two-b", active = true };
        Mission three = new Mission { name = "Three" };
        foreach (Mission m in new[] { one, two, twoA, twoB, three })
        {
            m.neededMissions = new List<int>();
        }
        three.neededMissions.Add(2);
        two.subMissions.Add(twoA);
        two.subMissions.Add(twoB);
        log.Missions.AddRange(new[] { one, two, three });
    }
}
