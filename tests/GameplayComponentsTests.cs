/*
 * Builds gameplay objects by hand, or loads a level, and advances frames to check rules that live
 * in the game's components. Fire is checked for how it registers with MainGame.DangerCarvers and
 * turns on NavMeshObstacle carving. An Item's list of results is checked for order, waiting and
 * branching on repeated use. A whole level is saved, reloaded and read back to check enemies,
 * missions and item state. Being in the Engine collection, these tests do not run in parallel with
 * other classes in that collection.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the game's own gameplay components carry: fire, item results, and
/// enemies and missions through save and load. Each test builds what
/// it needs as a level would hold it and runs frames.
/// </summary>
[Collection("Engine")]
public class GameplayComponentsTests
{
    [Fact]
    public void FireMarksItsAreaDangerousOncePerFiveUnits()
    {
        World.NewLevel(Vector3.zero);
        MainGame main = MainGame.Get;
        Fire first = new GameObject("Fire1").AddComponent<Fire>();
        GameObject near = new GameObject("Fire2");
        near.transform.position = new Vector3(1, 0, 0);
        Fire second = near.AddComponent<Fire>();
        Engine.Run(3);

        Assert.Contains(first, main.DangerCarvers);
        // The second fire stands one unit from the first, inside the five-unit area, so only the
        // first carves.
        Assert.DoesNotContain(second, main.DangerCarvers);
        Assert.True(first.GetComponent<NavMeshObstacle>().carving);

        // When the first goes out, the one beside it takes the area over.
        Object.Destroy(first.gameObject);
        Engine.Run(60);
        Assert.Contains(second, main.DangerCarvers);
        Assert.True(second.GetComponent<NavMeshObstacle>().carving);
    }

    [Fact]
    public void ResultsReachTheirItemInOrderAndFollowTheUsedState()
    {
        World.NewLevel(Vector3.zero);
        GameObject lamp = new GameObject("Lamp");
        lamp.AddComponent<BoxCollider>();
        lamp.AddComponent<Rigidbody>();
        Item item = lamp.AddComponent<Item>();
        GameObject bulb = new GameObject("Bulb");
        bulb.SetActive(false);

        ItemProperty use = new ItemProperty();
        use.type = Item.PropertyType.Usable;
        // The results run top to bottom: a change of name and type, a half-second wait, then an
        // _if whose two branches enable or disable the bulb.
        use.Results.Add(new PropertyResult { type = Item.ResultType.ChangeProperties, objName = "Lit lamp", objType = Item.ItemType.Tool });
        use.Results.Add(new PropertyResult { type = Item.ResultType.Wait, floatVal = 0.5f });
        use.Results.Add(new PropertyResult { type = Item.ResultType._if, boolVal = true });
        use.Results.Add(new PropertyResult { type = Item.ResultType.EnableObject, target = bulb.transform });
        use.Results.Add(new PropertyResult { type = Item.ResultType._else });
        use.Results.Add(new PropertyResult { type = Item.ResultType.DisableObject, target = bulb.transform });
        item.Properties.Add(use);
        Engine.Run(200);

        item.Use();
        Engine.Run(5);
        Assert.Equal("Lit lamp", item.itemName);
        Assert.Equal(Item.ItemType.Tool, item.type);
        // The rest waits out the Wait result.
        Assert.True(item.ResultsRunning);
        Assert.False(bulb.activeSelf);
        Engine.Run(30);
        Assert.False(item.ResultsRunning);
        Assert.True(bulb.activeSelf);
        Assert.True(item.is_marked);

        // Used again the switch is off, and the _else part runs.
        Engine.Run(60);
        item.Use();
        Engine.Run(40);
        Assert.False(bulb.activeSelf);
    }

    [Fact]
    public void EnemiesAndMissionsSurviveSaveAndLoad()
    {
        World.Reset();
        MainGame main = World.Play("Chapter01_Level02", World.BuildSaveLevel);
        Engine.Run(120);

        EnemyScript jack = GameObject.Find("Jack").GetComponent<EnemyScript>();
        EnemyScript bob = GameObject.Find("Bob").GetComponent<EnemyScript>();
        // Both enemies of the level are registered with the save manager before anything is
        // changed.
        Assert.Equal(2, main.saves.Enemies.Count);
        jack.nav.Stop();
        jack.transform.position = new Vector3(5, 0, 5);
        jack.suspicionvalue = 3;
        jack.panicvalue = 2;
        jack.Patrolling = GameObject.Find("LoopB").GetComponent<WaypointContainer>().Waypoints;
        jack.curWaypInt = 0;
        bob.DieRagdoll();
        Engine.Run(5);
        Vector3 bobHips = GameObject.Find("Bob").transform.Find("Hips").position;
        // Mission numbers are one-based: mission 1 is missions[0], and sub-mission 1 of mission 2
        // is missions[1].subMissions[0], as the checks after loading read them.
        MissionLog.Get.MissionDone(1, -1, true);
        MissionLog.Get.MissionDone(2, 1, true);
        GameObject.Find("Lamp").GetComponent<Item>().Use();
        Engine.Run(2);
        main.saves.SaveGame(SaveManager.SaveType.SAVE, "test");

        // The level comes back as it was built, and the save puts the state back.
        Engine.LoadLevelNow(Application.loadedLevel);
        Engine.Run(60);
        EnemyScript loadedJack = GameObject.Find("Jack").GetComponent<EnemyScript>();
        // Jack back at the origin shows the reload undid the changes, so everything checked after
        // ReadSave can only come from the save.
        Assert.Equal(Vector3.zero, loadedJack.transform.position);
        // Read back by the name "test_C1L2", not the "test" given to SaveGame.
        main.saves.ReadSave("test_C1L2");
        Engine.Run(2);

        Assert.True(Vector3.Distance(loadedJack.transform.position, new Vector3(5, 0, 5)) < 0.5f);
        Assert.Equal(3, loadedJack.suspicionvalue);
        Assert.Equal(2, loadedJack.panicvalue);
        // Same, not Equal: the loaded patrol must be the very waypoint list that LoopB holds.
        Assert.Same(GameObject.Find("LoopB").GetComponent<WaypointContainer>().Waypoints, loadedJack.Patrolling);
        GameObject loadedBob = GameObject.Find("Bob");
        // A ragdolled enemy comes back without its EnemyScript, with its ragdoll state and hips
        // position restored.
        Assert.Null(loadedBob.GetComponent<EnemyScript>());
        Assert.True(loadedBob.GetComponent<Ragdoll>().ragdolled);
        Assert.True(Vector3.Distance(loadedBob.transform.Find("Hips").position, bobHips) < 0.01f);

        List<Mission> missions = MissionLog.Get.Missions;
        Assert.True(missions[0].done);
        Assert.False(missions[1].done);
        Assert.True(missions[1].active);
        Assert.True(missions[1].subMissions[0].done);
        Assert.False(missions[1].subMissions[1].done);
        Assert.False(missions[2].active);
        Assert.True(GameObject.Find("Lamp").GetComponent<Item>().IsPropertyDone(Item.PropertyType.Usable));
    }
}
