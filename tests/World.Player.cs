using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level being played, as its scene holds it: the main object with the HUD, cursor, menu and
/// skill editor and the level's layer masks; the player prefab with its item handler, throw arc
/// and a bone that goes limp; the camera rig with mouse look; items.
/// </summary>
public static partial class World
{
    public static int Layer(string name) { return LayerMask.NameToLayer(name); }

    /// <summary>
    /// The main object of a level (Chapter01_Level02) with its menu in play, and the player at pos.
    /// Runs until the menu hands over to the game and the first seconds of the level are past.
    /// </summary>
    public static Player NewLevel(Vector3 pos)
    {
        Reset();
        Engine.RegisterLevel(0, "Menu");
        // Built here, not by a builder another test left registered.
        Engine.RegisterLevel(3, "Chapter01_Level02", () => { });
        Engine.LoadLevelNow(3);
        MainGame main = NewMain();
        main.gameObject.AddComponent<HUD>();
        main.gameObject.AddComponent<Cursor>();
        main.gameObject.AddComponent<SkillEditor>();
        main.gameObject.AddComponent<MainMenu>();
        main.KeyColList.AddRange(new[] { Color.red, Color.green, Color.blue, Color.yellow });
        main.WallsMask = 1 << Layer("Walls");
        main.PlayerRaycastMask = (1 << Layer("Default")) | (1 << Layer("Walls")) | (1 << Layer("Floors")) | (1 << Layer("Enemy")) | (1 << Layer("Window"));
        main.EnemyHearMask = 1 << Layer("EnemyBase");
        main.MainSkin = main.MenuSkin = main.InventorySkin = (GUISkin)Resources.Load("Skin", typeof(GUISkin));
        // The carry and shield effects are meshes with a distortion material.
        main.CarryEffect.gameObject.AddComponent<MeshRenderer>();
        main.TelekShieldEffect.gameObject.AddComponent<MeshRenderer>();

        // The project's collision matrix: a thrown item does not hit its thrower.
        Physics.IgnoreLayerCollision(Layer("Player"), Layer("ThrowLayer"));
        Player player = NewPlayer();
        GameObject go = player.gameObject;
        go.layer = Layer("Player");
        go.transform.position = pos;
        CharacterController cc = go.GetComponent<CharacterController>();
        cc.center = new Vector3(0, 0.9f, 0);
        cc.height = 1.8f;
        cc.radius = 0.3f;
        player.FloorLayer = 1 << Layer("Floors");
        go.AddComponent<ItemHandler>();
        go.AddComponent<DrawThrowArc>();
        Transform hips = go.transform.Find("Hips");
        hips.gameObject.layer = Layer("Ragdoll");
        hips.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.2f);
        hips.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        Transform rig = Camera.main.transform.parent;
        rig.gameObject.AddComponent<MouseLook>();
        Camera.main.gameObject.AddComponent<Vignetting>();
        Engine.Run(160);
        return player;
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
