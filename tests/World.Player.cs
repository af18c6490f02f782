using UnityEngine;

/// <summary>
/// A level being played, as the start builds it, and the items and walls a level holds.
/// </summary>
public static partial class World
{
    public static int Layer(string name) { return LayerMask.NameToLayer(name); }

    /// <summary>
    /// A fresh start played into the program's Chapter01_Level02, with the player at pos.
    /// </summary>
    public static Player NewLevel(Vector3 pos)
    {
        Reset();
        Play("Chapter01_Level02", () => Player.Get.transform.position = pos);
        Engine.Run(160);
        return Player.Get;
    }

    /// <summary>
    /// An item as a level holds it: a box collider of the size, a rigidbody and the properties.
    /// </summary>
    public static Item NewItem(string name, Vector3 pos, Vector3 size, params ItemProperty[] props)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = pos;
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<Rigidbody>();
        Item item = go.AddComponent<Item>();
        item.itemName = name;
        item.Properties.AddRange(props);
        go.SetActive(true);
        return item;
    }

    public static ItemProperty Prop(Item.PropertyType type, params PropertyResult[] results)
    {
        ItemProperty p = new ItemProperty { type = type };
        p.Results.AddRange(results);
        return p;
    }

    /// <summary>
    /// A wall of the Walls layer, e.g. behind the player.
    /// </summary>
    public static GameObject NewWall(Vector3 pos, Vector3 size)
    {
        GameObject wall = new GameObject("Wall");
        wall.layer = Layer("Walls");
        wall.AddComponent<BoxCollider>().size = size;
        wall.transform.position = pos;
        return wall;
    }
}
