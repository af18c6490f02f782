// Stand-in for EffectSettings, the settings component on the spell/projectile effect prefabs
// (the boss's fireballs, the skill particles). It keeps its target and speed, and a homing
// effect flies to its target at MoveSpeed units per second.
using UnityEngine;

public class EffectSettings : MonoBehaviour {
    /// <summary>What the effect flies at or plays on.</summary>
    public GameObject Target;
    public float MoveSpeed = 1f;
    /// <summary>Keeps steering at the target as it moves.</summary>
    public bool IsHomingMove;

    void Update() {
        if (!IsHomingMove || !Target) return;
        transform.position = Vector3.MoveTowards(transform.position, Target.transform.position, MoveSpeed * Time.deltaTime);
    }
}
