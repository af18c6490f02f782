using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The inventory: storing and equipping with the holster key, the inventory screen, the
/// "Picked up" notice, dropping, combining and splitting on the screen with the mouse, and the slot rules.
/// </summary>
[Collection("Engine")]
public class InventoryTests
{
    static Item Held(Player p, string name)
    {
        // The item starts loose in the level and is then picked up onto the right lower arm bone,
        // so the tests see it as held with the pickup notice raised.
        Item item = World.NewItem(name, p.transform.position + Vector3.forward, Vector3.one * 0.2f, World.Prop(Item.PropertyType.Pickup));
        Engine.Run(3);
        item.PickUp(p.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightLowerArm));
        Engine.Run(3);
        return item;
    }

    [Fact]
    public void TheHolsterKeyStoresAndEquipsAndTheScreenOpensWithI()
    {
        Player p = World.NewLevel(Vector3.zero);
        PlayerInventory inv = p.GetComponent<PlayerInventory>();
        Item vase = Held(p, "Vase");
        // The notice slides in from the right edge with the item's name, then goes.
        Engine.Run(10);
        Assert.Equal("Picked up", inv.PUList.Single().message);
        Assert.True(inv.PUList[0].curOffsetX < -200);
        Assert.True(PlayerTests.Shows("VASE"));
        Engine.Run(120);
        Assert.Empty(inv.PUList);

        Input.Press(KeyCode.G);
        Engine.Run(30);
        Assert.Contains(vase, inv.Items);
        Assert.False(vase.gameObject.activeSelf);
        Assert.Null(p.SelectedItem);

        Input.Press(KeyCode.I);
        Engine.Run(2);
        Assert.True(inv.InventoryOpen);
        Assert.True(PlayerTests.Shows("INVENTORY"));
        Assert.False(Screen.lockCursor);
        GUIRecorder.Click("CLOSE");
        Engine.Run(2);
        Assert.False(inv.InventoryOpen);
        Assert.True(Screen.lockCursor);

        // With empty hands the last item stored comes out into them.
        Input.Press(KeyCode.G);
        Engine.Run(30);
        Assert.Empty(inv.Items);
        Assert.True(vase.gameObject.activeSelf);
        Assert.Same(vase.transform, p.SelectedItem);
    }

    // Items stored (as the holster key stores them) and the screen open.
    static PlayerInventory Opened(Player p, params Item[] items)
    {
        PlayerInventory inv = p.GetComponent<PlayerInventory>();
        foreach (Item it in items) inv.AddItem(it);
        Engine.Run(30);
        Input.Press(KeyCode.I);
        Engine.Run(2);
        return inv;
    }

    // The mouse over slot i (row of seven; 60 pixel slots 5 apart) of the 800 by 500 window that is
    // centred on screen, below the title and the two captions.
    static void Over(int i, float dx = 0)
    {
        // Example, slot 8: column 8 % 7 = 1 and row 8 / 7 = 1, so x = Screen.width / 2 - 400 + 65
        // + 30 = Screen.width / 2 - 305 and y = Screen.height / 2 - 200 + 85 + 65 + 30 =
        // Screen.height / 2 - 20; the +30 aims at the middle of a 60-pixel slot.
        float x = Screen.width / 2 - 400 + 65 * (i % 7) + 30 + dx, y = Screen.height / 2 - 200 + 85 + 65 * (i / 7) + 30;
        // GUI y counts down from the top while the mouse position counts up from the bottom, hence
        // Screen.height - y.
        Input.SetMousePosition(new Vector3(x, Screen.height - y, 0));
    }

    static Item Stored(string name, float x, params ItemProperty[] props)
    {
        return World.NewItem(name, new Vector3(x, 0.1f, 5), Vector3.one * 0.2f, props);
    }

    // Pressed on slot from, moved a little, dragged over slot to and let go there.
    static bool Drag(int from, int to)
    {
        Over(from);
        Input.HoldMouse(0);
        Engine.Run(1);
        Over(from, 3);
        Engine.Run(1);
        Over(to);
        Engine.Run(1);
        // Read before the release, while the dragged item is held over the target slot.
        bool offered = PlayerTests.Shows("COMBINE?");
        Input.ReleaseMouse(0);
        // Past the double click time, so the next press is a press of its own.
        Engine.Run(30);
        return offered;
    }

    [Fact]
    public void ASlotClickedIsSelectedAndDropPutsItsItemDown()
    {
        Player p = World.NewLevel(Vector3.zero);
        Item cup = Stored("Cup", 1, World.Prop(Item.PropertyType.Pickup)), vase = Stored("Vase", 2, World.Prop(Item.PropertyType.Pickup));
        PlayerInventory inv = Opened(p, cup, vase);
        // No slot is selected yet, so the screen offers no DROP button.
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Caption == "DROP");
        // Slot 1 is the vase, the second item stored.
        Over(1);
        Input.PressMouse(0);
        Engine.Run(2);
        Assert.True(PlayerTests.Shows("VASE"));
        Assert.True(GUIRecorder.Click("DROP"));
        Engine.Run(2);
        Assert.Equal(new[] { cup }, inv.Items);
        Assert.True(vase.gameObject.activeSelf);
        Assert.False(vase.rigidbody.isKinematic);
        Assert.True(vase.collider.enabled);
        // The dropped vase lands about 0.4 to the player's right of the right-hand pickup point.
        Assert.True(Vector3.Distance(p.pickupTransRight.position + p.transform.right * 0.4f, vase.transform.position) < 0.1f);
    }

    [Fact]
    public void AnItemDraggedOntoAnotherCombinesIntoItAndBreakSplitsThem()
    {
        Player p = World.NewLevel(Vector3.zero);
        Item tape = Stored("Tape", 1, World.Prop(Item.PropertyType.Combinable)), bottle = Stored("Bottle", 2, World.Prop(Item.PropertyType.Combinable));
        PlayerInventory inv = Opened(p, tape, bottle);
        // Tape is slot 0 and bottle slot 1, so the tape is dragged onto the bottle.
        Assert.True(Drag(0, 1));
        // The dragged item goes into the one it was let go on.
        Assert.Equal(new[] { bottle }, inv.Items);
        Assert.Equal(new[] { tape }, bottle.CombinedItems);
        Assert.Same(bottle.transform, tape.transform.parent);
        Assert.True(PlayerTests.Shows("+TAPE"));
        Assert.True(GUIRecorder.Click("BREAK"));
        Engine.Run(30);
        // BREAK puts the combined tape back as a separate inventory item, after its parent.
        Assert.Equal(new[] { bottle, tape }, inv.Items);
        Assert.Empty(bottle.CombinedItems);
        Assert.Null(tape.transform.parent);
        Assert.False(tape.combineChild);
    }

    [Fact]
    public void OnlyCombinableItemsCombineAndAParentOnlyOneIsAlwaysTheParent()
    {
        Player p = World.NewLevel(Vector3.zero);
        Item cap = Stored("Cap", 1, World.Prop(Item.PropertyType.Combinable)), lid = Stored("Lid", 2, World.Prop(Item.PropertyType.Combinable));
        Item vase = Stored("Vase", 3, World.Prop(Item.PropertyType.Pickup)), cup = Stored("Cup", 4, World.Prop(Item.PropertyType.Combinable));
        cap.combineParentOnly = lid.combineParentOnly = true;
        // Slots: cap 0, lid 1, vase 2, cup 3.
        PlayerInventory inv = Opened(p, cap, lid, vase, cup);
        // Not offered onto a plain item, nor onto itself; two parent-only items refuse each other.
        Assert.False(Drag(3, 2));
        Assert.False(Drag(0, 0));
        // Cap onto lid is offered, yet after the release both are still separate, leaving four
        // items.
        Assert.True(Drag(0, 1));
        Assert.Equal(4, inv.Items.Count);
        // Cap is dragged onto cup, yet cup goes into cap: a parent-only item stays the parent
        // whichever way it is dragged, unlike the tape and bottle above.
        Assert.True(Drag(0, 3));
        Assert.Equal(new[] { cup }, cap.CombinedItems);
        Assert.Equal(new[] { cap, lid, vase }, inv.Items);
    }

    [Fact]
    public void AnItemThatIsNotTheTargetNeitherCombinesNorSwaps()
    {
        Player p = World.NewLevel(Vector3.zero);
        Item lit = World.NewItem("Lit lamp", new Vector3(9, 0.1f, 5), Vector3.one * 0.2f, World.Prop(Item.PropertyType.Pickup));
        Item oil = Stored("Oil", 1, World.Prop(Item.PropertyType.Combinable)), water = Stored("Water", 2, World.Prop(Item.PropertyType.Combinable));
        ItemProperty needsOil = World.Prop(Item.PropertyType.Combinable);
        // The lamp's property names oil as the item it combines with and the lit lamp as what it
        // swaps to; water, dragged from slot 0 onto the lamp in slot 1, is not the named item.
        needsOil.transform = oil.transform;
        needsOil.swapTarget = lit.transform;
        Item lamp = Stored("Lamp", 3, needsOil);
        PlayerInventory inv = Opened(p, water, lamp, oil);
        Assert.True(Drag(0, 1));
        // Unity's bool conversion of an object is false once it is destroyed, so this checks that
        // the lamp still exists.
        Assert.True(lamp);
        Assert.Equal(new[] { water, lamp, oil }, inv.Items);
        Assert.Empty(lamp.CombinedItems);
    }

    [Fact]
    public void TheInventoryHoldsTwentyEightItemsOnceEachAndNoFixedOnes()
    {
        Player p = World.NewLevel(Vector3.zero);
        PlayerInventory inv = p.GetComponent<PlayerInventory>();
        Item first = null;
        // Twenty-nine items, each added twice: the duplicate adds and the twenty-ninth item are
        // refused, so the count stops at 28 and the first item added keeps slot 0.
        for (int i = 0; i < 29; i++)
        {
            Item it = World.NewItem("Item" + i, new Vector3(i, 0.1f, 5), Vector3.one * 0.2f, World.Prop(Item.PropertyType.Pickup));
            first = first ?? it;
            inv.AddItem(it);
            inv.AddItem(it);
        }
        Assert.Equal(28, inv.Items.Count);
        Assert.Same(first, inv.Items[0]);
        Item attached = World.NewItem("Pipe", new Vector3(0, 0.1f, 6), Vector3.one * 0.2f, World.Prop(Item.PropertyType.Attached));
        Item vase = Held(p, "Vase");
        // Cleared so that the Attached item's refusal is seen on its own, rather than through a
        // full list.
        inv.Items.Clear();
        inv.AddItem(attached);
        Assert.Empty(inv.Items);
        Assert.Null(p.SelectedItem);
    }

    [Fact]
    public void PositionHealthAndInventorySurviveSaveAndLoad()
    {
        Player p = World.NewLevel(Vector3.zero);
        PlayerInventory inv = p.GetComponent<PlayerInventory>();
        Item vase = Held(p, "Vase");
        Item cup = World.NewItem("Cup", new Vector3(2, 0.1f, 2), Vector3.one * 0.2f, World.Prop(Item.PropertyType.Pickup));
        // What the level load does for the items the level holds.
        MainGame.Get.saves.Initialize();
        // G stores the held vase, so the save records it as stored and inactive.
        Input.Press(KeyCode.G);
        Engine.Run(30);
        p.transform.position = new Vector3(3, 0, 4);
        p.Health = 70;
        Engine.Run(2);
        MainGame.Get.saves.SaveGame(SaveManager.SaveType.SAVE, "test");

        // Everything the save holds is disturbed before reading, so the checks below pass only if
        // the save restores it.
        p.transform.position = Vector3.zero;
        p.Health = 100;
        inv.Items.Clear();
        vase.gameObject.SetActive(true);
        Engine.Run(2);
        MainGame.Get.saves.ReadSave("test_C1L2");
        Engine.Run(2);
        Assert.True(Vector3.Distance(new Vector3(3, 0, 4), p.transform.position) < 0.05f);
        Assert.Equal(70, p.Health);
        Assert.Equal(new[] { vase }, inv.Items);
        Assert.False(vase.gameObject.activeSelf);
        // The cup was never picked up, so it stays active after the load.
        Assert.True(cup.gameObject.activeSelf);
    }
}
