using UnityEngine;

/// <summary>
/// The tricycle the player can ride. A fall hands it over to physics (SetFalling), with the
/// player's hands joined to lhandpos and rhandpos.
/// </summary>
public class Tricycle : MonoBehaviour
{
	public Transform lhandpos;
	public Transform rhandpos;

	/// <summary>
	/// The player falls with it; the caller joins it to the player's hands and sets it loose.
	/// </summary>
	public void SetFalling()
	{
	}
}
