using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on the bone that a dead body is dragged by. Its Drag property sends "ToggleDrag" on every
/// grab and release: while dragged the other limbs are loose and damped, so they trail the dragged
/// bone instead of flailing; on release they get their own drag back.
/// </summary>
public class RagdollObject : MonoBehaviour
{
	private bool dragging;
	private Dictionary<Rigidbody, float> restDrag = new Dictionary<Rigidbody, float>();

	void ToggleDrag()
	{
		dragging = !dragging;
		foreach (Rigidbody r in transform.root.GetComponentsInChildren<Rigidbody>())
		{
			// The dragged bone itself is moved by the dragger, and items are not limbs.
			if (r == rigidbody || r.transform == transform.root || r.GetComponent<Item>())
			{
				continue;
			}
			if (dragging)
			{
				if (!restDrag.ContainsKey(r))
				{
					restDrag[r] = r.drag;
				}
				r.isKinematic = false;
				r.drag = 2f;
				r.WakeUp();
			}
			else if (restDrag.ContainsKey(r))
			{
				r.drag = restDrag[r];
			}
		}
		if (!dragging)
		{
			restDrag.Clear();
		}
	}
}
