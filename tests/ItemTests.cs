/*
 * Checks what the player can do with an item in front of the camera: what the crosshair shows,
 * picking up, carrying, dropping, throwing, dragging, using, breaking, combining with a held item,
 * doors and locks, and dialling a phone. Most tests start with Aimed, which builds the level,
 * pitches the camera with a one-frame mouse movement and puts the item on the view line so the
 * player's targeting finds it. Door builds a door leaf by hand. Keys go through Press, which
 * presses one key and runs a set number of frames. Results are read from the player, the item and
 * the text the screen shows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Items under the crosshair: targeting and the target menu, picking up, carrying,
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
        // The axis is applied for one frame and then zeroed, so the camera stops at that pitch; a
        // pitch of 45 gives a Mouse Y of 9, the value the door tests set directly.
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
        // The vase sits 0.45 along the view from the camera, well under 2 units away.
        Assert.True(p.TargetedObjectDist < 2);
        Assert.True(PlayerTests.Shows("VASE"));
        Assert.True(PlayerTests.Shows("PICKUP [E]"));
        // With both Pickup and Usable, E goes to picking up and use moves to R; the lever below,
        // which is Usable only, shows USE [E].
        Assert.True(PlayerTests.Shows("USE [R]"));
    }

    [Fact]
    public void BeyondReachTheHotkeySaysObjectIsTooFar()
    {
        Player p;
        Item vase = Aimed("Vase", out p, 10, 4, World.Prop(Item.PropertyType.Pickup));
        Assert.Same(vase.transform, p.TargetedObject);
        // Four units along the view it is targeted but offers no hotkey; pressing E shows the
        // too-far message instead, and nothing is picked up.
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
        // Carried items are kinematic; dropping with X turns physics and the collider back on.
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

        // It falls to the floor.
        Engine.Run(60);
        // The vase is a 0.3 cube, so resting on the floor its centre is at half that, 0.15.
        Assert.Equal(0.15f, vase.transform.position.y, 2);

        // Picked up again, charged with the right mouse button and thrown where the camera looks.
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
        // At strength 0.5 the launch is (forward 5 + up 5) times 0.5, that is 2.5 along the view
        // and 2.5 up.
        Vector3 expected = (cam.forward * 5 + cam.up * 5) * 0.5f;
        Assert.True(Vector3.Distance(expected, vase.rigidbody.velocity) < 0.3f);
    }

    [Fact]
    public void AHeavyObjectIsDraggedAlongAndLetGo()
    {
        Player p;
        Item crate = Aimed("Vase", out p, 45, 0.45f, World.Prop(Item.PropertyType.Drag));
        Assert.True(PlayerTests.Shows("DRAG [E]"));
        // The drag property gives it its one agent.
        Assert.Single(crate.GetComponents<NavMeshAgent>());
        Press(KeyCode.E, 5);
        Assert.Same(crate.transform, p.DraggedItem);
        Input.Hold(KeyCode.S);
        Engine.Run(100);
        Input.Release(KeyCode.S);
        Engine.Run(50);
        // Walking backwards with S for 100 frames takes the player past z = -1.5, so the crate has
        // to follow.
        Assert.True(p.transform.position.z < -1.5f);
        // The agent walks it after the player, on the floor.
        Vector3 gap = crate.transform.position - p.transform.position;
        Assert.True(new Vector2(gap.x, gap.z).magnitude < 1.5f);
        // Like the vase, the 0.3 crate rests at 0.15.
        Assert.Equal(0.15f, crate.transform.position.y, 2);
        Press(KeyCode.X);
        Assert.Null(p.DraggedItem);
        Assert.False(crate.dragged);
    }

    [Fact]
    public void ABodyIsDraggedByItsBone()
    {
        Player p;
        Item bone = Aimed("Bip01 Pelvis", out p, 45, 0.45f, World.Prop(Item.PropertyType.Drag));
        // Set up as a body part: Enemy layer, a parent object, and a box 0.8 long along z.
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
        // Letting go by distance must not leave a null reference in the log.
        Assert.DoesNotContain(World.Errors, e => e.Contains("NullReferenceException"));
    }

    static PropertyResult Result(Item.ResultType type, Transform target = null, string function = null)
    {
        return new PropertyResult { type = type, target = target, function = function };
    }

    [Fact]
    public void ASwitchIsUsedWithItsHotkey()
    {
        Player p;
        Item lever = Aimed("Lever", out p, 45, 0.45f, World.Prop(Item.PropertyType.Usable, Result(Item.ResultType.EnableObject)));
        GameObject bulb = new GameObject("Bulb");
        bulb.SetActive(false);
        // The target is set afterwards because the bulb is made after Aimed has already built the
        // lever.
        lever.Properties[0].Results[0].target = bulb.transform;
        Assert.True(PlayerTests.Shows("USE [E]"));
        Press(KeyCode.E);
        Assert.True(bulb.activeSelf);
        Assert.True(lever.CheckUsed());
        // With no Wait among its results, the lever's use finishes at once.
        Assert.False(lever.ResultsRunning);
    }

    [Fact]
    public void AFragileObjectBreaksOnAHardImpactOnly()
    {
        Player p = World.NewLevel(Vector3.zero);
        ItemProperty fragile = World.Prop(Item.PropertyType.Breakable, Result(Item.ResultType.DisableObject));
        // With value01 at 3, the 2.4 landing leaves the vase whole and the 4.6 landing breaks it.
        fragile.value01 = 3;
        Item vase = World.NewItem("Vase", new Vector3(0, 0.2f, 3), Vector3.one * 0.3f, fragile);
        Engine.Run(5);
        // Dropped just above the floor, it lands at 2.4; from a metre up, at 4.6.
        vase.rigidbody.velocity = Vector3.down * 2;
        Engine.Run(5);
        Assert.True(vase.gameObject.activeSelf);
        Assert.True(vase.CheckType(Item.PropertyType.Breakable));
        vase.transform.position = new Vector3(0, 1, 3);
        vase.rigidbody.velocity = Vector3.down * 2;
        Engine.Run(30);
        Assert.False(vase.gameObject.activeSelf);
        Assert.False(vase.CheckType(Item.PropertyType.Breakable));
        // The break leaves time running at 0.2, the slow motion the cup below lands in.
        Assert.Equal(0.2f, Time.timeScale, 3);

        // In the slow motion that follows, a cup set down just above the floor lands once: its
        // impact is weighed when the contact begins, not again every few steps while it rests.
        ItemProperty cupFragile = World.Prop(Item.PropertyType.Breakable, Result(Item.ResultType.DisableObject));
        cupFragile.value01 = 3;
        Item cup = World.NewItem("Cup", new Vector3(-2, 0.16f, 4), Vector3.one * 0.3f, cupFragile);
        Engine.Run(1);
        cup.rigidbody.velocity = Vector3.down * 0.1f;
        // The log count taken before the landing, so exactly one new "did not break" line is
        // allowed over the 60 frames.
        int weighed = World.Log.Count(l => l == "did not break :(");
        Engine.Run(60);
        Assert.Equal(0.2f, Time.timeScale, 3);
        Assert.Equal(weighed + 1, World.Log.Count(l => l == "did not break :("));
    }

    [Fact]
    public void AHeldItemIsUsedWithTheTargetIntoTheResult()
    {
        Player p;
        Item battery = Aimed("Battery", out p, 45, 0.45f, World.Prop(Item.PropertyType.Pickup));
        Press(KeyCode.E, 30);
        Assert.Same(battery.transform, p.SelectedItem);
        ItemProperty with = World.Prop(Item.PropertyType.UsableWith, new PropertyResult { type = Item.ResultType.ChangeProperties, objName = "Working radio", objType = Item.ItemType.Electrified });
        // The radio's UsableWith property names the battery as the item it takes; its result
        // renames the radio and makes it Electrified.
        with.transform = battery.transform;
        with.value02 = true;
        Transform cam = Camera.main.transform;
        Item radio = World.NewItem("Radio", cam.position + cam.forward * 0.45f, Vector3.one * 0.3f, with);
        Engine.Run(10);
        Assert.Same(radio.transform, p.TargetedObject);
        // The hotkey caption names the held battery rather than an action.
        Assert.True(PlayerTests.Shows("BATTERY [E]"));
        Press(KeyCode.E, 10);
        Assert.Equal("Working radio", radio.itemName);
        Assert.Equal(Item.ItemType.Electrified, radio.type);
        // The battery is used up.
        Assert.Null(p.SelectedItem);
        Assert.False(battery.gameObject.activeSelf);
        Assert.True(radio.CheckUsed());
    }

    static Item Door(string name, Vector3 pos, params ItemProperty[] props)
    {
        // Built inactive and switched on only after type and properties are set, so the
        // components' Awake and OnEnable see a complete door.
        GameObject door = new GameObject(name);
        door.SetActive(false);
        door.transform.position = pos;
        BoxCollider box = door.AddComponent<BoxCollider>();
        box.size = new Vector3(1, 2, 0.1f);
        // A box 1 wide centred at x 0.5 spans x 0 to 1, so the door's own position lies on one
        // vertical edge of the leaf.
        box.center = new Vector3(0.5f, 1, 0);
        door.AddComponent<Rigidbody>();
        Item item = door.AddComponent<Item>();
        item.itemName = name;
        item.type = Item.ItemType.Door;
        item.Properties.AddRange(props);
        door.SetActive(true);
        return item;
    }

    [Fact]
    public void ADoorOpensAndClosesWithItsHotkey()
    {
        Player p = World.NewLevel(Vector3.zero);
        // At x -0.5 the leaf spans -0.5 to 0.5, straight ahead of the player at the origin and 1.2
        // away.
        Item door = Door("Door", new Vector3(-0.5f, 0, 1.2f), World.Prop(Item.PropertyType.Door));
        // Mouse Y 9 for one frame, the same pitch that Aimed gives for 45.
        Input.SetAxis("Mouse Y", 9);
        Engine.Run(1);
        Input.SetAxis("Mouse Y", 0);
        Engine.Run(20);
        Assert.Same(door.transform, p.TargetedObject);
        Assert.True(PlayerTests.Shows("OPEN/CLOSE [E]"));
        // Pressed again as soon as the hotkey takes it, while the leaf is still the target.
        Press(KeyCode.E, 27);
        DoorTorque torque = door.GetComponent<DoorTorque>();
        Assert.Equal(DoorTorque.DoorState.OPEN, torque.doorState);
        Assert.Same(door.transform, p.TargetedObject);
        Press(KeyCode.E, 60);
        Assert.Equal(DoorTorque.DoorState.CLOSED, torque.doorState);
    }

    [Fact]
    public void ALockedDoorOpensOnlyWithItsKey()
    {
        Player p = World.NewLevel(Vector3.zero);
        Item key = World.NewItem("Key", new Vector3(3, 0.1f, 0), Vector3.one * 0.1f, World.Prop(Item.PropertyType.Pickup));
        Item other = World.NewItem("Other key", new Vector3(4, 0.1f, 0), Vector3.one * 0.1f, World.Prop(Item.PropertyType.Pickup));
        ItemProperty locked = World.Prop(Item.PropertyType.Locked, Result(Item.ResultType.LocalFunction, null, "Unlock"));
        locked.transform = key.transform;
        Item door = Door("Door", new Vector3(-0.5f, 0, 1.2f), locked);
        Engine.Run(5);
        // The key takes the lock's code and colour.
        Assert.InRange(door.keyhash, 1000, 9998);
        Assert.Equal(door.keyhash, key.keyhash);
        Assert.Equal(door.keycol, key.keycol);
        Assert.Equal(0, other.keyhash);

        Input.SetAxis("Mouse Y", 9);
        Engine.Run(1);
        Input.SetAxis("Mouse Y", 0);
        Engine.Run(20);
        Assert.Same(door.transform, p.TargetedObject);
        // Locked, and without its key in the inventory, the door offers neither hotkey.
        Assert.False(PlayerTests.Shows("OPEN/CLOSE [E]"));
        Assert.False(PlayerTests.Shows("LOCK/UNLOCK [E]"));
        // Holding another key changes nothing.
        MainGame.Get.ChooseAction(other.Properties[0], other, p.transform);
        Engine.Run(30);
        Press(KeyCode.E, 60);
        Assert.True(door.CheckLocked());
        // With its key in the inventory, the lock opens and then the door.
        p.GetComponent<PlayerInventory>().AddItem(key);
        Engine.Run(30);
        Assert.True(PlayerTests.Shows("LOCK/UNLOCK [E]"));
        Press(KeyCode.E, 60);
        Assert.False(door.CheckLocked());
        Assert.True(PlayerTests.Shows("OPEN/CLOSE [E]"));
        // The lock-toggle message locks the closed door and unlocks it again.
        door.SendMessage("LockUnlock");
        Engine.Run(2);
        Assert.True(door.CheckLocked());
        Assert.Empty(World.Errors);
        door.SendMessage("LockUnlock");
        Engine.Run(2);
        Assert.False(door.CheckLocked());
        Press(KeyCode.E, 60);
        Assert.Equal(DoorTorque.DoorState.OPEN, door.GetComponent<DoorTorque>().doorState);
    }

    /// <summary>
    /// Winds the rotary dial to the digit with the left mouse button from its rest at -15
    /// degrees (36 degrees a digit, 90 a second) and lets go.
    /// </summary>
    static void DialDigit(int digit)
    {
        // Zero sits after nine, so it winds the farthest: d becomes 10. Frames = (36 × (d − 1) +
        // 15) / 1.8, since 90 degrees a second is 1.8 degrees a frame at 50 frames a second; digit
        // 5 gives 159 / 1.8 ≈ 88 frames, and digit 0 gives 339 / 1.8 ≈ 188.
        int d = digit == 0 ? 10 : digit;
        Input.HoldMouse(0);
        Engine.Run(Mathf.RoundToInt((36 * (d - 1) + 15) / 1.8f));
        Input.ReleaseMouse(0);
        Engine.Run(50);
    }

    [Fact]
    public void DialingANumberOnTheRotaryDialRingsThePhoneThatHasIt()
    {
        Player p;
        Item phone = Aimed("Phone", out p, 45, 0.45f, World.Prop(Item.PropertyType.Usable, Result(Item.ResultType.EnableObject)));
        GameObject dial = new GameObject("Dial");
        dial.SetActive(false);
        dial.transform.parent = phone.transform;
        // The dial gets children named Dial, CurrentNumber and AllNumbers, and its Dial component
        // is added only after they exist.
        new GameObject("Dial").transform.parent = dial.transform;
        new GameObject("CurrentNumber").AddComponent<TextMesh>().transform.parent = dial.transform;
        new GameObject("AllNumbers").AddComponent<TextMesh>().transform.parent = dial.transform;
        dial.AddComponent<Dial>();
        // Using the phone enables the dial object, which is why the dial starts inactive.
        phone.Properties[0].Results[0].target = dial.transform;
        GameObject ring = new GameObject("Ring");
        ring.SetActive(false);
        ItemProperty number = World.Prop(Item.PropertyType.Phone, Result(Item.ResultType.EnableObject, ring.transform));
        // The other phone answers to 5608; it is placed far off and is never targeted.
        number.value01 = 5608;
        World.NewItem("Other phone", new Vector3(10, 0.2f, 10), Vector3.one * 0.3f, number);
        Engine.Run(5);

        Press(KeyCode.E, 20);
        Assert.True(dial.activeSelf);
        DialDigit(5);
        DialDigit(6);
        DialDigit(0);
        Assert.Equal("555--560", dial.transform.Find("AllNumbers").GetComponent<TextMesh>().text);
        // After 5, 6 and 0 the number is not complete, so the ring stays off until the last digit,
        // 8.
        Assert.False(ring.activeSelf);
        DialDigit(8);
        Assert.True(ring.activeSelf);
    }
}
