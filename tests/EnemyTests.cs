using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of the enemies (issue 10), each run through the game's own code on an enemy as a level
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
        return World.NewLevel(new Vector3(0, 0, -30));
    }

    /// <summary>
    /// Job 1: the enemy walks its loop and carries out each waypoint's actions in order: wait,
    /// animate, sit, use, then switch to another loop.
    /// </summary>
    [Fact]
    public void PatrolWalksTheLoopAndCarriesOutEachWaypointsActions()
    {
        MainGame main = Level();
        WaypointContainer loop = World.Patrol("Loop", new Vector3(0, 0, 5), new Vector3(5, 0, 5));
        WaypointContainer other = World.Patrol("Other", new Vector3(-5, 0, 5));
        Transform chair = new GameObject("Chair").transform;
        chair.position = new Vector3(2, 0, 8);
        Item lamp = World.Usable("Lamp", new Vector3(6, 1, 6));
        List<WaypointAction> first = loop.Waypoints[0].actions, second = loop.Waypoints[1].actions;
        first.Add(new WaypointAction { type = WaypointAction.Type.IDLE, val01 = 1 });
        first.Add(new WaypointAction { type = WaypointAction.Type.ANIMATION, name = "Wave", animation = new AnimationClip() });
        first.Add(new WaypointAction { type = WaypointAction.Type.SIT, obj01 = chair, val01 = 2 });
        second.Add(new WaypointAction { type = WaypointAction.Type.USE, obj01 = lamp.transform });
        second.Add(new WaypointAction { type = WaypointAction.Type.CHANGEWAYPOINT, WPContainer = other });
        EnemyScript enemy = World.Guard("Jack", Vector3.zero, main, loop);

        // The frame on which each action is first seen.
        int arrived = 0, animated = 0, sat = 0, used = 0;
        for (int f = 1; f < 2000 && used == 0; f++)
        {
            Engine.Run(1);
            if (arrived == 0 && Vector3.Distance(enemy.transform.position, new Vector3(0, 0, 5)) < 0.6f) arrived = f;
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
    /// Job 2: a guard who sees the player in a restricted area turns hostile, comes over and grabs
    /// the player; with no lifeline left the bust ends the game.
    /// </summary>
    [Fact]
    public void SeenInARestrictedAreaThePlayerIsChasedAndBusted()
    {
        MainGame main = World.NewLevel(new Vector3(0, 0, 4));
        Player player = Player.Get;
        EnemyScript enemy = World.Guard("Jack", Vector3.zero, main);

        Assert.True(InRestrictedAreaUntil(() => enemy.state == EnemyScript.State.Aggressive, 300));
        Assert.True(player.Detected);
        Assert.True(InRestrictedAreaUntil(() => player.Busted, 600));
        Assert.True(Vector3.Distance(enemy.transform.position, player.transform.position) < 1.5f);
        Assert.Same(enemy, player.busterKeaton);
        Assert.True(InRestrictedAreaUntil(() => player.GetGameOver, 600));
    }

    static void O(string s) { System.IO.File.AppendAllText("/tmp/scratch/out.txt", s + "\n"); }

    [Fact]
    public void Explore()
    {
        MainGame main = World.NewLevel(new Vector3(0.5f, 0, -2));
        List<string> log = World.Log();
        Player player = Player.Get;
        EnemyScript enemy = World.Guard("Jack", Vector3.zero, main);
        Engine.Run(150);
        Input.Hold(KeyCode.W);
        for (int i = 0; i < 600; i++)
        {
            player.SetDetectionArea();
            if (i % 10 == 0) player.SendMessage("Step");
            Engine.Run(1);
            if (i % 20 == 0 && player) O(i + " " + enemy.state + " ppos=" + player.transform.position + " vel=" + player.GetComponent<CharacterController>().velocity + " pos=" + enemy.transform.position + " " + enemy.distToPlayer);
        }
        foreach (string l in log.Where(l => l.Contains("xception") || l.Contains("Heard")).Distinct()) O(l);
        Assert.True(false);
    }
}
