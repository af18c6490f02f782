using UnityEngine;

/// <summary>
/// Draws what an enemy can see. It sits on the enemy's hips and goes when the enemy dies.
/// </summary>
public class DrawFieldOfView : MonoBehaviour
{
}
