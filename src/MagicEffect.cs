using UnityEngine;

/// <summary>
/// A spell effect that flies from where it was cast to its target, such as the memory erase from
/// the player's hand to a guard's head, and then stays on it.
/// </summary>
public class MagicEffect : MonoBehaviour
{
	public Transform target;
	// Units per second.
	private float speed = 5f;

	void Update()
	{
		if (!target)
		{
			return;
		}
		transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
	}
}
