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
    /// The main object and the player, standing far off the enemies' way.
    /// </summary>
    static MainGame Level()
    {
        World.Reset();
        MainGame main = World.NewMain();
        World.NewPlayer().transform.position = new Vector3(0, 0, -30);
        return main;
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
}
