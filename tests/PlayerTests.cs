using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The player and the camera: moving with the bound keys, the camera rig under the
/// mouse, falls, damage and death, and the player through save and load.
/// </summary>
[Collection("Engine")]
public class PlayerTests
{
    public static bool Shows(string caption)
    {
        return GUIRecorder.Controls.Any(c => c.Caption.Contains(caption));
    }

    static float Walk(Player p, int frames, params KeyCode[] keys)
    {
        Vector3 from = p.transform.position;
        foreach (KeyCode k in keys) Input.Hold(k);
        Engine.Run(frames);
        foreach (KeyCode k in keys) Input.Release(k);
        Engine.Run(20);
        return Vector3.Distance(from, p.transform.position);
    }

    [Fact]
    public void WalksRunsAndSneaksWithTheBoundKeysWhereTheCameraLooks()
    {
        Player p = World.NewLevel(Vector3.zero);
        float walk = Walk(p, 50, KeyCode.W);
        float run = Walk(p, 50, KeyCode.LeftShift, KeyCode.W);
        float sneak = Walk(p, 50, KeyCode.LeftControl, KeyCode.W);
        Assert.InRange(walk, 1.8f, 2.4f);
        Assert.InRange(run, 3.6f, 4.6f);
        Assert.InRange(sneak, 0.5f, 0.9f);

        // The camera turns with the mouse, and the player walks where it looks.
        Input.SetAxis("Mouse X", 9);
        Engine.Run(1);
        Input.SetAxis("Mouse X", 0);
        Engine.Run(1);
        Vector3 look = Camera.main.transform.forward;
        Assert.InRange(Vector3.Angle(new Vector3(look.x, 0, look.z), Vector3.forward), 44, 46);
        Vector3 from = p.transform.position;
        Walk(p, 100, KeyCode.W);
        Vector3 went = p.transform.position - from;
        Assert.True(Vector3.Angle(new Vector3(went.x, 0, went.z), new Vector3(look.x, 0, look.z)) < 10);
        Assert.Equal(0, p.transform.position.y, 2);
    }

    [Fact]
    public void MousePitchFollowsTheInvertAndSensitivityOptions()
    {
        Player p = World.NewLevel(Vector3.zero);
        Options o = MainGame.Get.SelectedProfile.options;
        Transform rig = Camera.main.transform.parent;
        o.m_sensetivity = 0.5f;
        Input.SetAxis("Mouse Y", 1);
        Engine.Run(1);
        Assert.Equal(5, Mathf.DeltaAngle(0, rig.eulerAngles.x), 1);
        o.m_invert = true;
        o.m_sensetivity = 0.2f;
        Engine.Run(2);
        Assert.Equal(1, Mathf.DeltaAngle(0, rig.eulerAngles.x), 1);
        // Pitch stops at the limit.
        Input.SetAxis("Mouse Y", 50);
        Engine.Run(1);
        Assert.Equal(-60, Mathf.DeltaAngle(0, rig.eulerAngles.x), 1);
    }

    [Fact]
    public void ScrollZoomsTheCameraInAndOut()
    {
        World.NewLevel(Vector3.zero);
        MouseLook look = Camera.main.transform.parent.GetComponent<MouseLook>();
        // The character's mesh, where the rig hides it in first person.
        SkinnedMeshRenderer mesh = new GameObject("Mesh").AddComponent<SkinnedMeshRenderer>();
        mesh.transform.parent = look.transform;
        Input.SetAxis("Mouse ScrollWheel", -1);
        Engine.Run(3);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Engine.Run(100);
        Assert.Equal(MouseLook.ZoomStates.Zoom_5, look.currentZoom);
        Assert.Equal(5, Camera.main.transform.localPosition.z, 2);
        // A wall behind the pivot pulls the camera in.
        Transform rig = Camera.main.transform.parent;
        World.NewWall(rig.position + rig.forward * 3, new Vector3(10, 10, 0.2f));
        Engine.Run(100);
        Assert.InRange(Camera.main.transform.localPosition.z, 2.4f, 3f);
        Input.SetAxis("Mouse ScrollWheel", 1);
        Engine.Run(3);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Assert.Equal(MouseLook.ZoomStates.Zoom_2, look.currentZoom);
        // In first person the mesh is hidden, and shown again back out in third person.
        Input.SetAxis("Mouse ScrollWheel", 1);
        Engine.Run(3);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Engine.Run(30);
        Assert.False(mesh.enabled);
        Input.SetAxis("Mouse ScrollWheel", -1);
        Engine.Run(3);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Engine.Run(30);
        Assert.True(mesh.enabled);
    }

    [Fact]
    public void AHardLandingShakesTheCamera()
    {
        Player p = World.NewLevel(Vector3.zero);
        p.transform.position = new Vector3(0, 2.5f, 0);
        Engine.Run(60);
        Assert.Equal(0, p.transform.position.y, 2);
        Assert.NotNull(GameObject.Find("Hitground(Clone)"));
        Assert.False(p.raggy);
        Assert.Equal(100, p.Health);
    }

    [Fact]
    public void ALethalFallKillsWithGameOver()
    {
        Player p = World.NewLevel(Vector3.zero);
        p.transform.position = new Vector3(0, 8, 0);
        Engine.Run(60);
        Assert.True(p.raggy);
        Assert.True(p.GetGameOver);
        Assert.True(Shows("GAME OVER"));
        Assert.False(p.GetComponent<PlayerMovement>().enabled);
    }

    [Fact]
    public void AHardLandingWithALifelineLeftHurtsAndRaisesTheShield()
    {
        Player p = World.NewLevel(Vector3.zero);
        p.Lifelines = 1;
        World.NewWall(new Vector3(0, 2, 0), new Vector3(2, 4, 2));
        p.transform.position = new Vector3(0, 4, 0);
        Engine.Run(20);
        List<string> log = World.GuardLog();
        // Walking off the edge of a 4 m wall top: the landing costs 25 to 40 health once, and the
        // shield holds the player still; then the player walks again.
        Walk(p, 80, KeyCode.W);
        Assert.Equal(0, p.transform.position.y, 2);
        Assert.InRange(p.Health, 60, 75);
        Assert.True(Walk(p, 50, KeyCode.W) < 0.1f);
        Engine.Run(200);
        Assert.True(Walk(p, 50, KeyCode.W) > 1.5f);
        Assert.DoesNotContain(log, l => l.StartsWith("Error") || l.StartsWith("Exception"));
    }

    [Fact]
    public void DamageKnocksBackIntoARagdollThatGetsUpAndASpearRaisesTheShield()
    {
        Player p = World.NewLevel(Vector3.zero);
        World.NewWall(new Vector3(0, 1, -2), new Vector3(4, 3, 0.2f));
        GameObject blast = new GameObject("Blast");
        blast.transform.position = new Vector3(0, 0.5f, 0.5f);
        p.Explode(blast.transform);
        Engine.Run(1);
        // A wall behind: the body goes limp at once, flung back.
        Assert.InRange(p.Health, 81, 90);
        Assert.True(p.raggy);
        Transform hips = p.transform.Find("Hips");
        Assert.Equal(-4f, hips.rigidbody.velocity.z, 3);
        Assert.False(p.GetComponent<PlayerMovement>().enabled);
        Assert.Same(p.Head, Camera.main.transform.parent.GetComponent<SmoothFollow>().target);
        // It falls and comes to rest on the floor; it gets up and play goes on.
        Engine.Run(100);
        Assert.False(p.raggy);
        Assert.True(p.GetComponent<PlayerMovement>().enabled);
        Assert.Same(p.transform, Camera.main.transform.parent.GetComponent<SmoothFollow>().target);
        Assert.False(p.GetGameOver);
        // Standing again, the head is back at its height above the feet.
        Assert.Equal(1.7f, p.Head.position.y - p.transform.position.y, 2);

        // A spear thrown at the player hurts; the shield holds the player still for five seconds,
        // then the player walks again.
        float health = p.Health;
        Item spear = World.NewItem("Spear", p.transform.position + new Vector3(0, 1.2f, 3), new Vector3(0.1f, 0.1f, 1f));
        spear.type = Item.ItemType.Pointed;
        Engine.Run(5);
        spear.rigidbody.velocity = new Vector3(0, 0, -12);
        Engine.Run(20);
        Assert.InRange(p.Health, health - 40, health - 25);
        Assert.True(Walk(p, 50, KeyCode.W) < 0.1f);
        Engine.Run(200);
        Assert.True(Walk(p, 50, KeyCode.W) > 1.5f);
    }

    [Fact]
    public void HealthBelowZeroIsDeathWithGameOverAndTheLastSaveLoads()
    {
        Player p = World.NewLevel(Vector3.zero);
        p.SetHealth(0);
        Engine.Run(5);
        Assert.False(p.GetGameOver);
        p.SetHealth(-5);
        Engine.Run(60);
        Assert.True(p.raggy);
        Assert.True(p.GetGameOver);
        Assert.True(Shows("GAME OVER"));
        Assert.False(MainGame.Get.saves.IsLoading);
        Engine.Run(200);
        Assert.True(MainGame.Get.saves.IsLoading);
    }
}
