using UnityEngine;

/// <summary>
/// Marks the place a guard carries a caught player to. An enemy without a grabLocation of its own
/// takes the first one among its children.
/// </summary>
public class GrabLocation : MonoBehaviour
{
}
