using UnityEngine;

/// <summary>
/// A weapon that fires rounds from a clip. The rounds left are saved with the item (Getclip) and
/// put back after a load (SetClip).
/// </summary>
public class ProjectileWeapon : MonoBehaviour
{
	public int clip;

	public void SetClip(int amount)
	{
		clip = amount;
	}

	public int Getclip()
	{
		return clip;
	}
}
