// Stand-in for Detonator, the explosion effect kit. Player.UseAnim adds a Detonator to a new
// object and then sets the heat-wave part that comes with it. Nothing is drawn: the components
// keep their settings, and a Detonator always brings its DetonatorHeatwave along.
using UnityEngine;

[RequireComponent(typeof(DetonatorHeatwave))]
public class Detonator : MonoBehaviour {
    /// <summary>Size of the explosion in world units.</summary>
    public float size = 10f;
}

/// <summary>The heat-haze distortion part of a Detonator explosion.</summary>
public class DetonatorHeatwave : MonoBehaviour {
    /// <summary>How far the haze sits towards the camera from the explosion's centre.</summary>
    public float zOffset = 0.5f;
}
