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
    static Item Aimed(out Player p, float pitch, float dist, params ItemProperty[] props)
    {
        p = World.NewLevel(Vector3.zero);
        Input.SetAxis("Mouse Y", pitch / 5);
        Engine.Run(1);
        Input.SetAxis("Mouse Y", 0);
        Engine.Run(5);
        Transform cam = Camera.main.transform;
        Item item = World.NewItem("Vase", cam.position + cam.forward * dist, Vector3.one * 0.3f, props);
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
        Item vase = Aimed(out p, 45, 0.45f, World.Prop(Item.PropertyType.Pickup), World.Prop(Item.PropertyType.Usable));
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
        Item vase = Aimed(out p, 10, 4, World.Prop(Item.PropertyType.Pickup));
        Assert.Same(vase.transform, p.TargetedObject);
        Assert.False(PlayerTests.Shows("PICKUP [E]"));
        Press(KeyCode.E, 50);
        Assert.True(PlayerTests.Shows("OBJECT IS TOO FAR"));
        Assert.Null(p.SelectedItem);
    }
}
