using UnityEngine;

/// <summary>
/// Keeps an icon on the middle of its target: the centre of the target's renderer or collider
/// bounds, or its position when it has neither, moved by worldOffset.
/// </summary>
public class FollowTargetBoundsCenter : MonoBehaviour
{
	public Transform target;
	public Vector3 worldOffset = Vector3.zero;

	void LateUpdate()
	{
		if (!target)
		{
			return;
		}
		Vector3 center = target.position;
		if (target.renderer)
		{
			center = target.renderer.bounds.center;
		}
		else if (target.collider)
		{
			center = target.collider.bounds.center;
		}
		transform.position = center + worldOffset;
	}
}
