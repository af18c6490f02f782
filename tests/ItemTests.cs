using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 8, items under the crosshair: targeting and the target menu, picking up, carrying,
/// dropping, throwing, dragging, using, breaking and combining, doors and keys, the phone.
/// </summary>
[Collection("Engine")]
public class ItemTests
{
    /// <summary>
    /// The player in a level, the camera pitched down with the mouse, and an item put where the
    /// crosshair meets, dist along the view. Pitch 45 and dist 0.45 put it on the floor in reach.
    /// </summary>
    static Item Aimed(string name, out Player p, float pitch, float dist, params ItemProperty[] props)
    {
        p = World.NewLevel(Vector3.zero);
        Input.SetAxis("Mouse Y", pitch / 5);
        Engine.Run(1);
        Input.SetAxis("Mouse Y", 0);
        Engine.Run(5);
        Transform cam = Camera.main.transform;
        Item item = World.NewItem(name, cam.position + cam.forward * dist, Vector3.one * 0.3f, props);
        Engine.Run(10);
        return item;
    }

    static void Press(KeyCode key, int after = 5)
    {
        Input.Press(key);
        Engine.Run(after);
    }

    [Fact]
    public void TheItemUnderTheCrosshairShowsItsInfoAndHotkeys()
    {
        Player p;
        Item vase = Aimed("Vase", out p, 45, 0.45f, World.Prop(Item.PropertyType.Pickup), World.Prop(Item.PropertyType.Usable));
        Assert.Same(vase.transform, p.TargetObject);
        Assert.Same(vase.transform, p.TargetedObject);
        Assert.True(p.TargetedObjectDist < 2);
        Assert.True(PlayerTests.Shows("VASE"));
        Assert.True(PlayerTests.Shows("PICKUP [E]"));
        Assert.True(PlayerTests.Shows("USE [R]"));
    }

    [Fact]
    public void BeyondReachTheHotkeySaysObjectIsTooFar()
    {
        Player p;
        Item vase = Aimed("Vase", out p, 10, 4, World.Prop(Item.PropertyType.Pickup));
        Assert.Same(vase.transform, p.TargetedObject);
        Assert.False(PlayerTests.Shows("PICKUP [E]"));
        Press(KeyCode.E, 50);
        Assert.True(PlayerTests.Shows("OBJECT IS TOO FAR"));
        Assert.Null(p.SelectedItem);
    }

    [Fact]
    public void PickUpCarryDropAndThrow()
    {
        Player p;
        Item vase = Aimed("Vase", out p, 45, 0.45f, World.Prop(Item.PropertyType.Pickup));
        Press(KeyCode.E, 30);
        Assert.Same(vase.transform, p.SelectedItem);
        Assert.True(vase.rigidbody.isKinematic);
        // Carried along beside the player.
        Input.Hold(KeyCode.W);
        Engine.Run(50);
        Input.Release(KeyCode.W);
        Engine.Run(20);
        Assert.True(Vector3.Distance(vase.transform.position, p.transform.position + Vector3.up) < 0.6f);
        Press(KeyCode.X);
        Assert.Null(p.SelectedItem);
        Assert.False(vase.rigidbody.isKinematic);
        Assert.True(vase.collider.enabled);

        // Picked up again, charged with the right mouse button and thrown where the camera looks.
        Engine.Run(60);
        vase.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 0.45f;
        Engine.Run(5);
        Press(KeyCode.E, 30);
        Assert.Same(vase.transform, p.SelectedItem);
        Input.Hold(KeyCode.Mouse1);
        Engine.Run(25);
        Assert.InRange(p.GetComponent<ItemHandler>().throwStrength, 0.45f, 0.55f);
        Input.Release(KeyCode.Mouse1);
        Engine.Run(3);
        Assert.Null(p.SelectedItem);
        Assert.Equal(0, p.GetComponent<ItemHandler>().throwStrength);
        Transform cam = Camera.main.transform;
        Vector3 expected = (cam.forward * 5 + cam.up * 5) * 0.5f;
        Assert.True(Vector3.Distance(expected, vase.rigidbody.velocity) < 0.3f);
    }

    [Fact]
    public void AHeavyObjectIsDraggedAlongAndLetGo()
    {
        Player p;
        Item crate = Aimed("Vase", out p, 45, 0.45f, World.Prop(Item.PropertyType.Drag));
        Assert.True(PlayerTests.Shows("DRAG [E]"));
        Press(KeyCode.E, 5);
        Assert.Same(crate.transform, p.DraggedItem);
        Input.Hold(KeyCode.S);
        Engine.Run(100);
        Input.Release(KeyCode.S);
        Engine.Run(50);
        Assert.True(p.transform.position.z < -1.5f);
        // The agent the drag gives it walks it after the player (on the level, not in height: the
        // stand-in's agent has no navmesh to stay on).
        Vector3 gap = crate.transform.position - p.transform.position;
        Assert.True(new Vector2(gap.x, gap.z).magnitude < 1.5f);
        Press(KeyCode.X);
        Assert.Null(p.DraggedItem);
        Assert.False(crate.dragged);
    }

    [Fact]
    public void ABodyIsDraggedByItsBone()
    {
        Player p;
        Item bone = Aimed("Bip01 Pelvis", out p, 45, 0.45f, World.Prop(Item.PropertyType.Drag));
        bone.gameObject.layer = World.Layer("Enemy");
        bone.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.3f, 0.8f);
        bone.transform.parent = new GameObject("Body").transform;
        Engine.Run(5);
        Press(KeyCode.E, 5);
        Assert.Same(bone.transform, p.DraggedItem);
        Input.Hold(KeyCode.S);
        Engine.Run(100);
        Input.Release(KeyCode.S);
        Engine.Run(50);
        // The bone trails the box's length plus 0.15 behind the dragger.
        Assert.Equal(0.95f, Vector3.Distance(new Vector3(bone.transform.position.x, 0, bone.transform.position.z), p.transform.position), 1);
        // More than 4 units away it is let go.
        bone.transform.position += Vector3.forward * 5;
        Engine.Run(2);
        Assert.Null(p.DraggedItem);
    }
}
