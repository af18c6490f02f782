using UnityEngine;

/// <summary>
/// The wire of a Wired item: a line from otherTarget, where it is plugged in, to the item at offset.
/// The wire is MaxDistance long, so the item cannot be taken farther than that; a shorter span
/// hangs down by the slack, drawn with PointsByUnit midpoints per unit.
/// </summary>
public class GenerateRope : MonoBehaviour
{
	public float MaxDistance = 3f;
	public float PointsByUnit = 2f;
	public Transform otherTarget;
	/// <summary>
	/// Where the wire joins the item, in the item's own space.
	/// </summary>
	public Vector3 offset = Vector3.zero;

	private LineRenderer line;

	void Start()
	{
		// The wire is drawn by a child, since the item keeps its own renderer.
		GameObject rope = new GameObject("Rope");
		rope.transform.parent = transform;
		rope.transform.localPosition = Vector3.zero;
		line = rope.AddComponent<LineRenderer>();
		if (MainGame.Get && MainGame.Get.WireMaterial)
		{
			line.material = MainGame.Get.WireMaterial;
		}
	}

	void LateUpdate()
	{
		if (!line)
		{
			return;
		}
		if (!otherTarget)
		{
			line.enabled = false;
			return;
		}
		line.enabled = true;

		Vector3 anchor = otherTarget.position;
		Vector3 end = transform.TransformPoint(offset);
		float dist = Vector3.Distance(anchor, end);
		// A taut wire holds the item back at its full length.
		if (dist > MaxDistance && dist > 0f)
		{
			Vector3 held = anchor + (end - anchor) / dist * MaxDistance;
			transform.position += held - end;
			end = held;
			dist = MaxDistance;
		}

		int points = Mathf.Max(0, Mathf.FloorToInt(dist * PointsByUnit)) + 2;
		float sag = (MaxDistance - dist) * 0.5f;
		line.SetVertexCount(points);
		for (int i = 0; i < points; i++)
		{
			float t = i / (float)(points - 1);
			line.SetPosition(i, Vector3.Lerp(anchor, end, t) + Vector3.down * (sag * Mathf.Sin(t * Mathf.PI)));
		}
	}
}
