using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 8, the inventory: storing and equipping with the holster key, the inventory screen, the
/// "Picked up" notice, and the slot rules.
/// </summary>
[Collection("Engine")]
public class InventoryTests
{
    static Item Held(Player p, string name)
    {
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

    [Fact]
    public void TheInventoryHoldsTwentyEightItemsOnceEachAndNoFixedOnes()
    {
        Player p = World.NewLevel(Vector3.zero);
        PlayerInventory inv = p.GetComponent<PlayerInventory>();
        Item first = null;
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
        Input.Press(KeyCode.G);
        Engine.Run(30);
        p.transform.position = new Vector3(3, 0, 4);
        p.Health = 70;
        Engine.Run(2);
        MainGame.Get.saves.SaveGame(SaveManager.SaveType.SAVE, "test");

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
        Assert.True(cup.gameObject.activeSelf);
    }
}
