using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A game level's own objects besides what the start builds: missions with their map markers,
/// trigger zones, movies, the boss.
/// </summary>
public static partial class World
{
    /// <summary>Every error and exception the engine logged since Reset.</summary>
    public static readonly List<string> Errors = new List<string>();
    public static readonly List<string> Log = new List<string>();
    static bool listening;
    static readonly string StartFolder = Directory.GetCurrentDirectory();

    public static Mission NewMission(string name, params int[] needed)
    {
        return new Mission { name = name, description = name + " done", active = needed.Length == 0, neededMissions = new List<int>(needed) };
    }

    /// <summary>The level's missions in its mission log, each with a map marker.</summary>
    public static MissionLog Missions(params Mission[] missions)
    {
        foreach (Mission m in missions)
        {
            GameObject marker = new GameObject(m.name + "_Marker");
            marker.AddComponent<MeshRenderer>();
            marker.AddComponent<MapTarget>();
            m.mapTarget = marker.transform;
        }
        MissionLog.Get.Missions.AddRange(missions);
        return MissionLog.Get;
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

    /// <summary>A music area of the level: a box trigger that plays its song.</summary>
    public static MusicArea NewMusicArea(string name, string clip, Vector3 at)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        go.AddComponent<BoxCollider>().isTrigger = true;
        MusicArea area = go.AddComponent<MusicArea>();
        area.clipname = clip;
        return area;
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
