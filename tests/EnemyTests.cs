using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of the enemies, each run through the game's own code on an enemy as a level
/// holds it, then the rules they rest on.
/// </summary>
[Collection("Engine")]
public class EnemyTests
{
    /// <summary>
    /// A level with the player standing far off the enemies' way.
    /// </summary>
    static MainGame Level()
    {
        return World.NewGuardLevel(new Vector3(0, 0, -30));
    }

    /// <summary>
    /// The enemy walks its loop and carries out each waypoint's actions in order: wait,
    /// animate, sit, use, then switch to another loop.
    /// </summary>
    [Fact]
    public void PatrolWalksTheLoopAndCarriesOutEachWaypointsActions()
    {
        Level();
        WaypointContainer loop = World.Patrol("Loop", new Vector3(0, 0, 5), new Vector3(5, 0, 5));
        WaypointContainer other = World.Patrol("Other", new Vector3(-5, 0, 5));
        Transform chair = new GameObject("Chair").transform;
        chair.position = new Vector3(2, 0, 8);
        Item lamp = World.Usable("Lamp", new Vector3(6, 1, 6));
        List<WaypointAction> first = loop.Waypoints[0].actions, second = loop.Waypoints[1].actions;
        // A NEXT action (the enemy is already there) and a PARENTING action with nothing to parent
        // finish at once.
        first.Add(new WaypointAction { type = WaypointAction.Type.NEXT });
        first.Add(new WaypointAction { type = WaypointAction.Type.PARENTING });
        first.Add(new WaypointAction { type = WaypointAction.Type.IDLE, val01 = 1 });
        first.Add(new WaypointAction { type = WaypointAction.Type.ANIMATION, name = "Wave", animation = new AnimationClip() });
        first.Add(new WaypointAction { type = WaypointAction.Type.SIT, obj01 = chair, val01 = 2 });
        second.Add(new WaypointAction { type = WaypointAction.Type.USE, obj01 = lamp.transform });
        second.Add(new WaypointAction { type = WaypointAction.Type.CHANGEWAYPOINT, WPContainer = other });
        EnemyScript enemy = World.Guard("Jack", Vector3.zero, loop);

        // The frame on which each action is first seen.
        int arrived = 0, animated = 0, sat = 0, used = 0;
        for (int f = 1; f < 2000 && used == 0; f++)
        {
            Engine.Run(1);
            if (arrived == 0 && Vector3.Distance(enemy.transform.position, new Vector3(0, 0, 5)) < 0.8f) arrived = f;
            if (animated == 0 && enemy.animatr.runtimeAnimatorController is AnimatorOverrideController) animated = f;
            if (sat == 0 && enemy.state == EnemyScript.State.Sitting) sat = f;
            if (lamp.is_used) used = f;
        }
        // It waits a second on arriving before the animation, sits after it, then walks on to use.
        Assert.True(arrived > 0 && animated - arrived >= 50, arrived + " " + animated);
        Assert.True(sat > animated && used > sat, sat + " " + used);
        Assert.True(Vector3.Distance(enemy.transform.position, new Vector3(5, 0, 5)) < 1f);
        Engine.Run(800);
        Assert.Same(other.Waypoints, enemy.Patrolling);
        Assert.True(Vector3.Distance(enemy.transform.position, new Vector3(-5, 0, 5)) < 1f);
    }

    /// <summary>
    /// Runs frames with the player standing in a restricted area (its trigger renews the flag every
    /// physics step while the player is inside) until the condition holds or the frames run out.
    /// </summary>
    static bool InRestrictedAreaUntil(System.Func<bool> done, int frames)
    {
        for (int f = 0; f < frames; f++)
        {
            if (done()) return true;
            Player.Get.SetDetectionArea();
            Engine.Run(1);
        }
        return done();
    }

    /// <summary>
    /// A guard who sees the player in a restricted area turns hostile, comes over and grabs
    /// the player; with no lifeline left the bust ends the game.
    /// </summary>
    [Fact]
    public void SeenInARestrictedAreaThePlayerIsChasedAndBusted()
    {
        World.NewGuardLevel(new Vector3(0, 0, 4));
        Player player = Player.Get;
        EnemyScript enemy = World.Guard("Jack", Vector3.zero);

        Assert.True(InRestrictedAreaUntil(() => enemy.state == EnemyScript.State.Aggressive, 300));
        Assert.True(player.Detected);
        Assert.True(InRestrictedAreaUntil(() => player.Busted, 600));
        Assert.True(Vector3.Distance(enemy.transform.position, player.transform.position) < 1.5f);
        Assert.Same(enemy, player.busterKeaton);
        Assert.True(InRestrictedAreaUntil(() => player.GetGameOver, 600));
    }

    /// <summary>
    /// With the health bars hidden, as the tutorial starts, the detection meter still fills.
    /// </summary>
    [Fact]
    public void WithTheHealthBarsHiddenTheGuardStillTurnsHostile()
    {
        World.NewGuardLevel(new Vector3(0, 0, 4));
        HUD.Get.healthbars = false;
        EnemyScript enemy = World.Guard("Jack", Vector3.zero);
        Assert.True(InRestrictedAreaUntil(() => enemy.state == EnemyScript.State.Aggressive, 300));
    }

    /// <summary>
    /// Escaping a bust spends a lifeline: the player presses the prompted key while held, the blast
    /// that throws the guard off (MainGame.ExplosionEffect) kills it, the bust and the lifeline are
    /// logged and the game goes on.
    /// </summary>
    [Fact]
    public void ABustEscapedWithALifelineBlastsTheGuardOffInsteadOfEndingTheGame()
    {
        MainGame main = World.NewGuardLevel(new Vector3(0, 0, 4));
        Player player = Player.Get;
        player.Lifelines = 1;
        EnemyScript enemy = World.Guard("Jack", Vector3.zero);
        Assert.True(InRestrictedAreaUntil(() => player.Busted, 900));
        float health = player.Health;

        Assert.True(InRestrictedAreaUntil(() => GUIRecorder.Controls.Any(c => c.Caption == "PRESS [E] TO USE LIFELINE"), 300));
        Input.Press(KeyCode.E);
        Engine.Run(150);
        Assert.False(player.Busted);
        Assert.Equal(EnemyScript.State.Dead, enemy.state);
        Assert.True(health - player.Health >= 20);
        Assert.Equal(0, player.Lifelines);
        Assert.Equal(1, main.logger.SaveData().timesBusted);
        Engine.Run(600);
        Assert.False(player.GetGameOver);
        Assert.Equal(1, main.logger.SaveData().lifelinesUsed);
    }

    /// <summary>
    /// A guard hears the player walking (not sneaking) close behind in a restricted area and goes
    /// to look where the sound came from, then takes up its round again.
    /// </summary>
    [Fact]
    public void FootstepsCloseBehindAreInvestigated()
    {
        World.NewGuardLevel(new Vector3(0.5f, 0, -2.5f));
        Player player = Player.Get;
        player.transform.rotation = Quaternion.Euler(0, 180, 0);
        EnemyScript enemy = World.Guard("Jack", Vector3.zero, World.Patrol("Loop", new Vector3(0, 0, 1)));
        Engine.Run(250);
        Input.Hold(KeyCode.W);
        // The walk's step event sounds the step.
        Assert.True(InRestrictedAreaUntil(() => { player.SendMessage("Step"); return enemy.state == EnemyScript.State.Investigate; }, 50));
        Vector3 heard = player.transform.position;
        float away = Vector3.Distance(enemy.transform.position, heard);
        Input.Release(KeyCode.W);
        Engine.Run(200);
        // It came up to the noise and faces it.
        Vector3 to = heard - enemy.transform.position;
        to.y = 0;
        Assert.True(away - to.magnitude > 0.5f);
        Assert.True(Vector3.Angle(enemy.transform.forward, to) < 10f);
        Engine.Run(500);
        Assert.Equal(EnemyScript.State.Normal, enemy.state);
    }

    /// <summary>
    /// A guard sees only what lies within 6.5 units, less than 65 degrees off the way its head
    /// faces, with no wall between.
    /// </summary>
    [Fact]
    public void SightReachesOnlyIntoTheConeAndNotThroughWalls()
    {
        World.NewGuardLevel(new Vector3(0, 0, 4));
        Player player = Player.Get;
        GameObject wall = World.NewWall(new Vector3(0, 1, 2), new Vector3(4, 3, 0.2f));
        World.Guard("Jack", Vector3.zero);
        System.Func<Vector3, bool> seenAt = at =>
        {
            player.transform.position = at;
            Engine.Run(120);
            return player.Detected;
        };
        Assert.False(seenAt(new Vector3(0, 0, 4)));
        wall.SetActive(false);
        Assert.True(seenAt(new Vector3(0, 0, 4)));
        Assert.True(seenAt(new Vector3(3, 0, 3.5f)));
        Assert.False(seenAt(new Vector3(5, 0, 1)));
        Assert.False(seenAt(new Vector3(0, 0, -3)));
        Assert.False(seenAt(new Vector3(0, 0, 7)));
    }

    /// <summary>
    /// Each forbidden act the guard sees the player do adds one to its suspicion; at five it turns
    /// hostile, the player is a suspect and is busted.
    /// </summary>
    [Fact]
    public void SuspicionTurnsHostileAtFive()
    {
        World.NewGuardLevel(new Vector3(0, 0, 3));
        Player player = Player.Get;
        EnemyScript enemy = World.Guard("Jack", Vector3.zero);
        Item rock = World.Usable("Rock", new Vector3(0, 1.5f, 0.3f), Item.PropertyType.Pickup);
        Engine.Run(200);
        for (int hit = 1; hit <= 4; hit++)
        {
            // As a thrown item does when it strikes him (Item's collision).
            enemy.head.SendMessageUpwards("Hit", rock.transform);
            Engine.Run(120);
            Assert.Equal(hit, enemy.suspicionvalue);
            Assert.Equal(EnemyScript.State.Normal, enemy.state);
        }
        Assert.False(player.isSuspect);
        enemy.head.SendMessageUpwards("Hit", rock.transform);
        Engine.Run(1);
        Assert.Equal(EnemyScript.State.Aggressive, enemy.state);
        Assert.True(player.isSuspect);
        // Hostile, he runs the player down, restricted area or not.
        Engine.Run(100);
        Assert.True(player.Busted);
    }

    /// <summary>
    /// Runs frames of the telekinesis skill lifting an item at the point (a supernatural event each
    /// frame) until the guard reaches the state.
    /// </summary>
    static void TelekinesisUntil(Vector3 at, EnemyScript enemy, EnemyScript.State state, System.Action frame = null)
    {
        for (int f = 0; f < 1000 && enemy.state != state; f++)
        {
            Player.Get.UsingTelek = true;
            MainGame.Get.Supernatural(at, 5f, false);
            Engine.Run(1);
            if (frame != null) frame();
        }
        Player.Get.UsingTelek = false;
    }

    /// <summary>
    /// A guard who watches telekinesis at work without seeing the player fills its panic
    /// meter, shown over its head, three at a time; at five it panics, and the panic is logged.
    /// </summary>
    [Fact]
    public void SupernaturalEventsFillThePanicMeterUntilTheGuardPanics()
    {
        MainGame main = World.NewGuardLevel(new Vector3(0, 0, -4));
        EnemyScript enemy = World.Guard("Jack", new Vector3(2, 0, 0));
        Engine.Run(150);
        bool meter = false;
        TelekinesisUntil(new Vector3(0, 0.3f, 4), enemy, EnemyScript.State.Panic, () =>
        {
            if (enemy.panicvalue == 3)
            {
                Assert.Equal(EnemyScript.State.Normal, enemy.state);
                meter |= GUIRecorder.Controls.Any(c => c.Caption == "PANIC");
            }
        });
        Assert.True(meter);
        Assert.Equal(6, enemy.panicvalue);
        Assert.Equal(EnemyScript.State.Panic, enemy.state);
        Assert.Equal(1, main.logger.SaveData().timesPaniced);
        // It stays in panic for as long as the PANIC countdown over its head runs.
        Engine.Run(300);
        Assert.Equal(EnemyScript.State.Panic, enemy.state);
        PieTimer countdown = Object.FindObjectsOfType<PieTimer>().Single();
        Assert.Equal("PANIC", countdown.Text);
        Assert.InRange(countdown.Timer, 20f, 30f);
    }

    /// <summary>
    /// A weak-minded guard (one given a madness loop) goes mad at the panic limit instead: insane,
    /// it walks its madness loop and nothing else takes it off.
    /// </summary>
    [Fact]
    public void AtThePanicLimitAWeakMindedGuardGoesMad()
    {
        MainGame main = World.NewGuardLevel(new Vector3(0, 0, -4));
        EnemyScript enemy = World.Guard("Jack", new Vector3(-2, 0, 0), World.Patrol("Loop", new Vector3(-2, 0, 1)));
        WaypointContainer madness = World.Patrol("Madness", new Vector3(-8, 0, 0), new Vector3(-8, 0, 8));
        enemy.madnessContainer = madness;
        Engine.Run(150);
        TelekinesisUntil(new Vector3(0, 0.3f, 4), enemy, EnemyScript.State.Insane);
        Assert.Equal(EnemyScript.State.Insane, enemy.state);
        Assert.Same(madness.Waypoints, enemy.Patrolling);
        Assert.Equal(1, main.logger.SaveData().timesMadness);
        enemy.ChangeLoop(GameObject.Find("Loop").GetComponent<WaypointContainer>());
        enemy.SetState(EnemyScript.State.Normal);
        Engine.Run(600);
        Assert.Equal(EnemyScript.State.Insane, enemy.state);
        Assert.True(Vector3.Distance(enemy.transform.position, new Vector3(-8, 0, 0)) < 1f);
    }

    /// <summary>
    /// Danger: a fire warns the guards around it once a second and marks its area
    /// dangerous; a guard who sees it and finds no extinguisher flees it, and the fright takes a
    /// panic of four (from earlier frights) to the limit: it panics, and the panic is logged.
    /// </summary>
    [Fact]
    public void AFireInSightTakesAShakenGuardsPanicToTheLimit()
    {
        MainGame main = Level();
        EnemyScript enemy = World.Guard("Jack", Vector3.zero);
        // Each flight from a fire adds one; the stand-in's navmesh has no edge to corner the guard
        // within the fire's reach, so it flees once and the earlier frights are given.
        enemy.panicvalue = 4;
        Fire fire = World.Flame(new Vector3(0, 0, 3));
        Engine.Run(200);
        Assert.Contains(fire, main.DangerCarvers);
        Assert.True(fire.GetComponent<NavMeshObstacle>().carving);
        Assert.Equal(5, enemy.panicvalue);
        Assert.Equal(EnemyScript.State.Panic, enemy.state);
        Assert.Equal(1, main.logger.SaveData().timesPaniced);
        Assert.True(enemy.transform.position.z < -3f);
    }

    /// <summary>
    /// Kills the enemy where it stands and lays the limp body flat on the floor, where a real
    /// physics engine would let it fall.
    /// </summary>
    static void KillAndLayDown(EnemyScript enemy)
    {
        Vector3 at = enemy.transform.position;
        enemy.DieRagdoll();
        Transform hips = enemy.transform.Find("Hips");
        hips.position = at + Vector3.up * 0.15f;
        hips.rotation = Quaternion.Euler(90, 0, 0);
    }

    /// <summary>
    /// A guard who sees a colleague die raises the alarm, runs to the body, gives it first
    /// aid for half a minute, has it removed and goes back home; the death is logged.
    /// </summary>
    [Fact]
    public void AGuardFindsABodyGivesFirstAidAndHasItRemoved()
    {
        MainGame main = Level();
        EnemyScript jack = World.Guard("Jack", Vector3.zero);
        EnemyScript bob = World.Guard("Bob", new Vector3(1, 0, 5));
        Engine.Run(150);
        GameObject body = bob.gameObject;
        KillAndLayDown(bob);
        Assert.Equal(1, main.logger.SaveData().deaths);
        Assert.NotNull(body.transform.Find("Hips").GetComponent<Item>());

        for (int f = 0; f < 300 && jack.state != EnemyScript.State.Hostile; f++) Engine.Run(1);
        Assert.Equal(EnemyScript.State.Hostile, jack.state);
        PieTimer firstAid = null;
        for (int f = 0; f < 600 && !firstAid; f++)
        {
            Engine.Run(1);
            firstAid = Object.FindObjectsOfType<PieTimer>().FirstOrDefault(t => t.Text == "FIRST AID");
        }
        Assert.NotNull(firstAid);
        Assert.True(Vector3.Distance(jack.transform.position, body.transform.Find("Hips").position) < 1.5f);
        Engine.Run(1550);
        Assert.False(body.activeSelf);
        Assert.Equal(EnemyScript.State.Normal, jack.state);
        Engine.Run(400);
        Assert.True(jack.transform.position.magnitude < 1f);
    }

    /// <summary>
    /// A guard who has the player in sight when a colleague dies takes the player for the murderer:
    /// suspicion goes straight to the limit and it turns hostile.
    /// </summary>
    [Fact]
    public void ADeathWithThePlayerInSightMakesThePlayerTheSuspect()
    {
        World.NewGuardLevel(new Vector3(-1, 0, 4));
        EnemyScript jack = World.Guard("Jack", Vector3.zero);
        EnemyScript bob = World.Guard("Bob", new Vector3(1, 0, 5));
        Engine.Run(150);
        KillAndLayDown(bob);
        Assert.Equal(5, jack.suspicionvalue);
        Assert.Equal(EnemyScript.State.Aggressive, jack.state);
        Assert.True(Player.Get.isSuspect);
    }

    /// <summary>
    /// An enemy dies by each of the ways the game kills, each reaching it as the game sends
    /// it, and leaves a body the player can drag and the things it carried as loot; the death is
    /// logged.
    /// </summary>
    [Theory]
    [InlineData("fall")]
    [InlineData("fire")]
    [InlineData("electricity")]
    [InlineData("impaling")]
    [InlineData("explosion")]
    [InlineData("skill")]
    public void AnEnemyDiesLeavingADraggableBodyAndItsLoot(string death)
    {
        MainGame main = Level();
        EnemyScript enemy = World.Guard("Jack", death == "fall" ? new Vector3(0, 8, 0) : Vector3.zero);
        Item key = World.Usable("Key", new Vector3(5, 0.1f, 5), Item.PropertyType.Pickup);
        enemy.Inventory.Add(key);
        GameObject source = new GameObject("Source");
        source.transform.position = new Vector3(0, 0.5f, 1);
        Engine.Run(50);
        Assert.False(key.gameObject.activeSelf);

        switch (death)
        {
            case "fall": break; // Standing 8 above the floor, it falls.
            case "fire": enemy.SendMessage("Fire", source.transform); break; // As a Fire that reaches it.
            case "electricity": enemy.head.SendMessageUpwards("Electrified", source.transform); break; // As a live wire.
            case "impaling": // A spear thrown into it sticks and stays in it; pinned to a wall behind, it dies.
                Item spear = World.NewItem("Spear", new Vector3(0, 1.4f, -2), new Vector3(0.05f, 0.05f, 1));
                spear.type = Item.ItemType.Pointed;
                Engine.Run(2);
                spear.rigidbody.velocity = Vector3.forward * 12;
                Engine.Run(10);
                Assert.Equal(Item.StuckType.FREE, spear.isStuck);
                Vector3 stuck = spear.transform.position;
                Engine.Run(50);
                Assert.True(Vector3.Distance(stuck, spear.transform.position) < 0.01f);
                enemy.head.SendMessageUpwards("DieRagdoll");
                break;
            case "explosion": enemy.SendMessage("Explode", source.transform); break; // As an ExplosionEffect in reach.
            case "skill": enemy.SendMessage("HeatStroke", 5f); break; // The heat stroke skill at level 5.
        }
        for (int f = 0; f < 800 && enemy; f++) Engine.Run(1);
        Engine.Run(5);

        Assert.False(enemy);
        Item body = main.saves.Enemies[0].transform.Find("Hips").GetComponent<Item>();
        Assert.Equal("Dead body", body.itemName);
        Assert.True(body.CheckType(Item.PropertyType.Drag));
        Assert.True(key.gameObject.activeSelf);
        Assert.NotNull(key.GetComponent<LootIcon>());
        Assert.Equal(1, main.logger.SaveData().deaths);
    }

    /// <summary>
    /// An explosion through the main object (an exploding crate) kills the guard beside it and
    /// spares the player two units off along the floor; a crate beside the player hurts it.
    /// </summary>
    [Fact]
    public void AnExplosionHurtsThePlayerAndKillsTheGuardBesideIt()
    {
        World.NewGuardLevel(new Vector3(0, 0, -2));
        EnemyScript enemy = World.Guard("Jack", new Vector3(1.5f, 0, 0));
        GameObject crate = new GameObject("Crate");
        crate.tag = "Exploder";
        crate.transform.position = new Vector3(0, 0.5f, 0);
        Engine.Run(50);
        MainGame.Get.ExplodeObject(crate);
        Engine.Run(50);
        Assert.False(crate);
        Assert.Equal(100, Player.Get.Health);
        Assert.Equal(EnemyScript.State.Dead, enemy.state);

        GameObject near = new GameObject("Crate");
        near.tag = "Exploder";
        near.transform.position = Player.Get.transform.position + new Vector3(1, 0.5f, 0);
        MainGame.Get.ExplodeObject(near);
        // The guard's death slows time down for a while.
        Engine.Run(200);
        Assert.True(Player.Get.Health < 100);
    }

    /// <summary>
    /// A guard notices a shiny item lying in front of it, walks over, picks it up and
    /// pockets it.
    /// </summary>
    [Fact]
    public void AGuardNoticesAShinyItemAndPocketsIt()
    {
        Level();
        EnemyScript enemy = World.Guard("Jack", Vector3.zero);
        Item donut = World.Usable("Donut", new Vector3(1, 0.1f, 4), Item.PropertyType.Pickup);
        donut.gameObject.layer = LayerMask.NameToLayer("Compelling");
        for (int f = 0; f < 300 && enemy.state != EnemyScript.State.Using; f++) Engine.Run(1);
        Assert.Equal(EnemyScript.State.Using, enemy.state);
        Assert.True(donut.BeingPicked);
        for (int f = 0; f < 800 && !enemy.Inventory.Contains(donut); f++) Engine.Run(1);
        Assert.Contains(donut, enemy.Inventory);
        Assert.True(Vector3.Distance(enemy.transform.position, new Vector3(1, 0, 4)) < 1f);
        Engine.Run(10);
        Assert.False(donut.gameObject.activeSelf);
        Assert.Equal(EnemyScript.State.Normal, enemy.state);
    }

    /// <summary>
    /// A guard notices a usable item (a compelling one) lying in front of it, walks over and uses
    /// it, then goes back to what it was doing.
    /// </summary>
    [Fact]
    public void AGuardNoticesAUsableItemAndUsesIt()
    {
        Level();
        EnemyScript enemy = World.Guard("Jack", Vector3.zero);
        Item lamp = World.Usable("Lamp", new Vector3(1, 0.1f, 4));
        lamp.Properties.Add(new ItemProperty { type = Item.PropertyType.Compelling });
        for (int f = 0; f < 300 && enemy.state != EnemyScript.State.Using; f++) Engine.Run(1);
        Assert.Equal(EnemyScript.State.Using, enemy.state);
        for (int f = 0; f < 800 && !lamp.is_used; f++) Engine.Run(1);
        Assert.True(lamp.is_used);
        Assert.True(Vector3.Distance(enemy.transform.position, lamp.transform.position) < 1f);
        Engine.Run(200);
        Assert.Equal(EnemyScript.State.Normal, enemy.state);
    }

    /// <summary>
    /// A guard who sees a fire fetches the level's extinguisher, carries it up to the fire and
    /// sprays; the spray puts the fire out, and the guard puts the extinguisher back for others.
    /// </summary>
    [Fact]
    public void AGuardPutsOutAFireWithAnExtinguisher()
    {
        MainGame main = Level();
        EnemyScript enemy = World.Guard("Jack", Vector3.zero);
        Item extinguisher = World.Usable("Extinguisher", new Vector3(-3, 0.3f, -1), Item.PropertyType.Extinguisher);
        GameObject spray = new GameObject("Spray");
        spray.AddComponent<ParticleSystem>();
        spray.transform.parent = extinguisher.transform;
        spray.SetActive(false);
        Fire fire = World.Flame(new Vector3(0, 0, 3));
        for (int f = 0; f < 600 && !spray.activeInHierarchy; f++) Engine.Run(1);
        Assert.True(spray.activeInHierarchy);
        Assert.Same(enemy.rightHand, extinguisher.transform.parent);
        Assert.True(Vector3.Distance(enemy.transform.position, fire.transform.position) < 3f);
        // The stand-in does not simulate particles: the spray's particles reach the fire, and the
        // physics engine tells the fire so, as here.
        fire.SendMessage("OnParticleCollision", spray);
        Engine.Run(1);
        Assert.False(fire);
        Engine.Run(600);
        Assert.Equal(EnemyScript.State.Normal, enemy.state);
        Assert.Null(extinguisher.transform.parent);
        Assert.Contains(extinguisher.gameObject, main.Extinguishers);
    }

    /// <summary>
    /// A guard set on fire or killed while fetching the extinguisher, or killed while holding it,
    /// gives it back for others.
    /// </summary>
    [Theory]
    [InlineData("burnt fetching it")]
    [InlineData("killed fetching it")]
    [InlineData("killed holding it")]
    public void AGuardStoppedWithTheExtinguisherGivesItBack(string how)
    {
        MainGame main = Level();
        EnemyScript enemy = World.Guard("Jack", Vector3.zero);
        Item extinguisher = World.Usable("Extinguisher", new Vector3(-3, 0.3f, -1), Item.PropertyType.Extinguisher);
        Fire fire = World.Flame(new Vector3(0, 0, 3));
        bool fetching = how.EndsWith("fetching it");
        Engine.Run(1);
        for (int f = 0; f < 600 && !(fetching ? extinguisher.BeingPicked : extinguisher.transform.parent == enemy.rightHand); f++) Engine.Run(1);
        Assert.DoesNotContain(extinguisher.gameObject, main.Extinguishers);
        if (how.StartsWith("burnt")) enemy.SendMessage("Fire", fire.transform); else KillAndLayDown(enemy);
        Engine.Run(20);
        Assert.Contains(extinguisher.gameObject, main.Extinguishers);
    }

    /// <summary>
    /// A save keeps what a guard carries and a guard's madness; the level comes back as it
    /// was built, and loading the save pockets the items again and sets the mad guard back on its
    /// madness loop.
    /// </summary>
    [Fact]
    public void CarriedItemsAndMadnessSurviveSaveAndLoad()
    {
        World.Reset();
        MainGame main = World.Play("Chapter01_Level02", World.GuardSaveLevel);
        Engine.Run(60);
        EnemyScript jack = GameObject.Find("Jack").GetComponent<EnemyScript>();
        jack.Inventory.Add(GameObject.Find("Key").GetComponent<Item>());
        jack.Inventory.Add(GameObject.Find("Coin").GetComponent<Item>());
        GameObject.Find("Bob").GetComponent<EnemyScript>().SetPanicValue(5);
        Engine.Run(100);
        main.saves.SaveGame(SaveManager.SaveType.SAVE, "test");

        Engine.LoadLevelNow(Application.loadedLevel);
        Engine.Run(60);
        jack = GameObject.Find("Jack").GetComponent<EnemyScript>();
        EnemyScript bob = GameObject.Find("Bob").GetComponent<EnemyScript>();
        Assert.Empty(jack.Inventory);
        Assert.Equal(EnemyScript.State.Normal, bob.state);
        main.saves.ReadSave("test_C1L2");
        Engine.Run(2);
        Assert.Equal(new[] { "Key", "Coin" }, jack.Inventory.Select(i => i.name));
        Assert.All(jack.Inventory, i => Assert.False(i.gameObject.activeSelf));
        Assert.Equal(EnemyScript.State.Insane, bob.state);
        Assert.Same(GameObject.Find("Madness").GetComponent<WaypointContainer>().Waypoints, bob.Patrolling);
        Engine.Run(600);
        Assert.Equal(EnemyScript.State.Insane, bob.state);
        Assert.True(Vector3.Distance(bob.transform.position, new Vector3(6, 0, 10)) < 1f);
    }

    /// <summary>
    /// The player walks into a conversation trigger; the two guards go to their places and
    /// speak their lines in turn with subtitles; a voice behind a wall reaches the player muffled.
    /// </summary>
    [Fact]
    public void AConversationPlaysItsLinesWithSubtitlesAndWallsMuffleThem()
    {
        World.NewGuardLevel(new Vector3(1, 0, -4));
        List<string> log = World.GuardLog();
        EnemyScript jack = World.Guard("Jack", Vector3.zero);
        EnemyScript bob = World.Guard("Bob", new Vector3(3, 0, 0));
        World.NewWall(new Vector3(2.5f, 1, -0.5f), new Vector3(0.2f, 3, 1));
        ConversationTrigger talk = new GameObject("Talk").AddComponent<ConversationTrigger>();
        talk.transform.position = new Vector3(1, 0, -2);
        talk.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        talk.InvolvedParties.Add(new TriggerPerson { enem = jack });
        talk.InvolvedParties.Add(new TriggerPerson { enem = bob });
        foreach (EnemyScript who in new[] { jack, bob })
        {
            GameObject spot = new GameObject(who.name + "Spot");
            spot.transform.position = who.transform.position + Vector3.forward;
            talk.Lines.Add(new Line { who = who.transform, waypoint = spot, line = new VoiceLine { clip = new AudioClip(), subtitlestr = who.name } });
        }
        Engine.Run(150);
        World.Enter(talk);
        Engine.Run(100);
        Assert.Equal(EnemyScript.State.Talking, jack.state);
        for (int f = 0; f < 300 && !jack.SpeakSource.isPlaying; f++) Engine.Run(1);
        Assert.Same(talk.Lines[0].line.clip, jack.SpeakSource.clip);
        Assert.Equal(5000, jack.GetComponent<AudioLowPassFilter>().cutoffFrequency);
        for (int f = 0; f < 300 && !bob.SpeakSource.isPlaying; f++) Engine.Run(1);
        Assert.Same(talk.Lines[1].line.clip, bob.SpeakSource.clip);
        Assert.False(jack.SpeakSource.isPlaying);
        Assert.True(bob.GetComponent<AudioLowPassFilter>().cutoffFrequency < 4000);
        Assert.Equal(2, log.Count(l => l.StartsWith("Subtitles:")));
        Engine.Run(200);
        Assert.Equal(EnemyScript.State.Normal, bob.state);
    }

    /// <summary>
    /// A fragile vase thrown in front of a guard falls, breaks on the floor, and the guard hears
    /// it: he wonders aloud.
    /// </summary>
    [Fact]
    public void AThrownFragileItemBreaksOnTheFloorAndTheGuardHearsIt()
    {
        World.NewGuardLevel(new Vector3(0, 0, -5));
        EnemyScript jack = World.Guard("Jack", Vector3.zero);
        ItemProperty fragile = World.Prop(Item.PropertyType.Breakable, new PropertyResult { type = Item.ResultType.DisableObject });
        fragile.value01 = 3;
        Item vase = World.NewItem("Vase", new Vector3(0, 1.5f, 2), Vector3.one * 0.3f, fragile);
        Engine.Run(200);
        vase.rigidbody.velocity = new Vector3(0, 2, 1);
        for (int f = 0; f < 100 && vase.gameObject.activeSelf; f++) Engine.Run(1);
        Assert.False(vase.gameObject.activeSelf);
        Assert.True(vase.transform.position.y < 0.2f);
        for (int f = 0; f < 300 && !jack.SpeakSource.isPlaying; f++) Engine.Run(1);
        Assert.Same(jack.voicepack.Wondering[0].clip, jack.SpeakSource.clip);
    }
}
