using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The builders of the enemy tests: patrol loops with their actions, walls, a log reader.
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
    /// An enemy as a level places it: on a loop (or none), with the stopping distance its agent
    /// is given in the inspector.
    /// </summary>
    public static EnemyScript Guard(string name, Vector3 pos, MainGame main, WaypointContainer loop = null)
    {
        EnemyScript enemy = NewEnemy(name, pos, main);
        enemy.waypointContainer = loop;
        enemy.GetComponent<NavMeshAgent>().stoppingDistance = 0.5f;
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
    /// A wall on the Walls layer between two points on the floor, two units high.
    /// </summary>
    public static GameObject Wall(Vector3 center, Vector3 size)
    {
        GameObject wall = new GameObject("Wall");
        wall.layer = LayerMask.NameToLayer("Walls");
        wall.transform.position = center;
        wall.AddComponent<BoxCollider>().size = size;
        return wall;
    }

    /// <summary>
    /// Every line the game logs from now on.
    /// </summary>
    public static List<string> Log()
    {
        List<string> lines = new List<string>();
        Engine.Logged -= logTo;
        logTo = lines.Add;
        Engine.Logged += logTo;
        return lines;
    }

    static System.Action<string> logTo;
}
