using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The builders of the enemy tests: a played level, guards as their prefab holds them, patrol
/// loops, items, a log reader.
/// </summary>
public static partial class World
{
    /// <summary>
    /// A patrol loop of waypoints at the given points, each facing +z.
    /// </summary>
    public static WaypointContainer Patrol(string name, params Vector3[] points)
    {
        WaypointContainer loop = new GameObject(name).AddComponent<WaypointContainer>();
        for (int i = 0; i < points.Length; i++)
        {
            GameObject point = new GameObject(name + "_WP" + i);
            point.transform.position = points[i];
            loop.Waypoints.Add(point.AddComponent<Waypoint>());
        }
        return loop;
    }

    /// <summary>
    /// A played level (not the menu), as NewLevel starts it, with the player at playerAt.
    /// </summary>
    public static MainGame NewGuardLevel(Vector3 playerAt)
    {
        NewLevel(playerAt);
        return MainGame.Get;
    }

    /// <summary>
    /// A level of two guards as it is built on every load: Jack by two items lying on the floor,
    /// Bob weak-minded (with a madness loop), the player far off.
    /// </summary>
    public static void GuardSaveLevel()
    {
        Player.Get.transform.position = new Vector3(0, 0, -30);
        Guard("Jack", Vector3.zero);
        Guard("Bob", new Vector3(6, 0, 0)).madnessContainer = Patrol("Madness", new Vector3(6, 0, 10), new Vector3(12, 0, 10));
        Usable("Key", new Vector3(2, 0.1f, -3), Item.PropertyType.Pickup);
        Usable("Coin", new Vector3(-2, 0.1f, -3), Item.PropertyType.Pickup);
    }

    /// <summary>
    /// A voice pack of one line a kind, each a one-second clip with its subtitle key.
    /// </summary>
    public static Voicepack Voices()
    {
        Voicepack pack = ScriptableObject.CreateInstance<Voicepack>();
        foreach (List<VoiceLine> lines in new[] { pack.MeetPlayer, pack.Wondering, pack.Busted, pack.Findbody })
        {
            lines.Add(new VoiceLine { clip = new AudioClip(), subtitlestr = "Line" + lines.GetHashCode() });
        }
        return pack;
    }

    /// <summary>
    /// An enemy as a level places it: on a loop (or none), with the stopping distance its agent
    /// is given in the inspector, and the rig's hips and head turned so that their up axis points
    /// the way the body faces, as the game's scripts take it.
    /// </summary>
    public static EnemyScript Guard(string name, Vector3 pos, WaypointContainer loop = null)
    {
        EnemyScript enemy = NewEnemy(name, pos);
        enemy.waypointContainer = loop;
        enemy.voicepack = Voices();
        // The prefab's heat-vision copy of the body, which burns and shocks show on.
        GameObject heat = new GameObject("HeatVisionMesh");
        heat.transform.parent = enemy.transform;
        heat.AddComponent<SkinnedMeshRenderer>();
        enemy.GetComponent<NavMeshAgent>().stoppingDistance = 0.7f;
        foreach (Transform bone in new[] { enemy.transform.Find("Hips"), enemy.transform.Find("Hips/Spine/Chest/Neck/Head") })
        {
            List<Transform> kids = new List<Transform>();
            for (int i = 0; i < bone.childCount; i++) kids.Add(bone.GetChild(i));
            Vector3[] at = kids.ConvertAll(k => k.position).ToArray();
            bone.localRotation = Quaternion.Euler(90, 0, 0);
            for (int i = 0; i < kids.Count; i++) { kids[i].position = at[i]; kids[i].rotation = Quaternion.identity; }
        }
        return enemy;
    }

    /// <summary>
    /// A small physics item with one property of the given type.
    /// </summary>
    public static Item Usable(string name, Vector3 pos, Item.PropertyType type = Item.PropertyType.Usable)
    {
        GameObject go = new GameObject(name);
        go.transform.position = pos;
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        go.AddComponent<Rigidbody>();
        Item item = go.AddComponent<Item>();
        item.Properties.Add(new ItemProperty { type = type });
        return item;
    }

    /// <summary>
    /// A fire burning on the floor, with the trigger collider its flames are hit and seen by.
    /// </summary>
    public static Fire Flame(Vector3 at)
    {
        GameObject fire = new GameObject("Fire");
        fire.transform.position = at;
        fire.AddComponent<BoxCollider>().isTrigger = true;
        return fire.AddComponent<Fire>();
    }

    /// <summary>
    /// Every line the game logs from now on.
    /// </summary>
    public static List<string> GuardLog()
    {
        List<string> lines = new List<string>();
        Engine.Logged -= logTo;
        logTo = lines.Add;
        Engine.Logged += logTo;
        return lines;
    }

    static System.Action<string> logTo;
}
