using UnityEngine;

/// <summary>
/// The tricycle the player can ride. Using it (its Item's used mark) gets the player on: the player
/// is cycling, has found the tricycle, and pushes it along in front. Using it again, or anything
/// that ends the player's cycling, gets the player off. A fall hands it over to physics
/// (SetFalling), with the hands joined to lhandpos and rhandpos.
/// </summary>
public class Tricycle : MonoBehaviour
{
	public Transform lhandpos;
	public Transform rhandpos;

	private Item item;
	private bool riding;
	private bool falling;

	void Start()
	{
		item = GetComponent<Item>();
	}

	void Update()
	{
		if (falling || !item || !Player.Get)
		{
			return;
		}
		if (!riding && item.CheckUsed())
		{
			GetOn();
		}
		else if (riding && (!item.CheckUsed() || !Player.Get.cycling))
		{
			GetOff();
		}
	}

	void GetOn()
	{
		riding = true;
		Player player = Player.Get;
		player.Tricycle = transform;
		player.cycling = true;
		player.FoundCycle = true;
		if (rigidbody)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.isKinematic = true;
		}
		if (collider)
		{
			collider.enabled = false;
		}
		// Ridden just in front of the player, as it is put down when carried over to a new level.
		transform.parent = player.transform;
		transform.localPosition = Vector3.forward * 0.65f;
		transform.localRotation = Quaternion.identity;
		if (player.GetComponent<Animator>())
		{
			player.GetComponent<Animator>().CrossFade("Tricycle", 0.1f);
		}
	}

	void GetOff()
	{
		riding = false;
		// Clears the used mark, so the next use gets the player on again.
		item.is_used = false;
		Player.Get.cycling = false;
		transform.parent = null;
		if (collider)
		{
			collider.enabled = true;
		}
		if (rigidbody)
		{
			rigidbody.isKinematic = false;
			rigidbody.WakeUp();
		}
		if (Player.Get.GetComponent<Animator>())
		{
			Player.Get.GetComponent<Animator>().CrossFade("Walking", 0.1f);
		}
	}

	/// <summary>
	/// The player falls with it: it is let go, and the caller joins it to the player's hands and
	/// sets it loose.
	/// </summary>
	public void SetFalling()
	{
		falling = true;
		riding = false;
		transform.parent = null;
		if (collider)
		{
			collider.enabled = true;
		}
	}
}
