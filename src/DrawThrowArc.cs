using UnityEngine;

/// <summary>
/// The aimed throw. On the player it keeps startingVelocity up to date while a throw is charged
/// (the camera's forward and up, 5 each, times the charge, which the release gives the item) and
/// draws the path the held item will fly. On a loaded round, OverrideDraw draws the round's path
/// from startingVelocity for that frame. The path falls under gravity and ends where it meets a
/// wall or floor.
/// </summary>
public class DrawThrowArc : MonoBehaviour
{
	public Vector3 startingVelocity = Vector3.zero;

	private LineRenderer line;
	private bool drawnThisFrame;
	private ItemHandler handler;
	// The path is followed for at most this many steps of this many seconds.
	private int steps = 30;
	private float stepTime = 0.05f;

	void Start()
	{
		handler = GetComponent<ItemHandler>();
	}

	void Update()
	{
		if (handler && Player.Get && Player.Get.SelectedItem && handler.throwStrength > 0 && Camera.main)
		{
			startingVelocity = ((Camera.main.transform.forward * 5) + (Camera.main.transform.up * 5)) * handler.throwStrength;
			Transform held = Player.Get.SelectedItem;
			Draw(held.collider ? held.collider.bounds.center : held.position);
		}
	}

	void LateUpdate()
	{
		if (line)
		{
			line.enabled = drawnThisFrame;
		}
		drawnThisFrame = false;
	}

	/// <summary>
	/// Draws this object's own path from startingVelocity this frame.
	/// </summary>
	public void OverrideDraw()
	{
		Draw(transform.position);
	}

	void Draw(Vector3 from)
	{
		if (!line)
		{
			// Drawn by a child, so the owner keeps its own renderer.
			GameObject arc = new GameObject("ThrowArc");
			arc.transform.parent = transform;
			line = arc.AddComponent<LineRenderer>();
			if (MainGame.Get && MainGame.Get.ThrowArc)
			{
				line.material = MainGame.Get.ThrowArc;
			}
		}
		int mask = MainGame.Get ? (int)MainGame.Get.WallsMask | 1 << LayerMask.NameToLayer("Floors") : Physics.DefaultRaycastLayers;
		Vector3[] points = new Vector3[steps + 1];
		points[0] = from;
		int count = 1;
		Vector3 pos = from;
		Vector3 vel = startingVelocity;
		for (int i = 0; i < steps; i++)
		{
			Vector3 next = pos + vel * stepTime + 0.5f * Physics.gravity * stepTime * stepTime;
			vel += Physics.gravity * stepTime;
			RaycastHit hit;
			if (Physics.Linecast(pos, next, out hit, mask))
			{
				points[count++] = hit.point;
				break;
			}
			points[count++] = next;
			pos = next;
		}
		line.SetVertexCount(count);
		for (int i = 0; i < count; i++)
		{
			line.SetPosition(i, points[i]);
		}
		line.enabled = true;
		drawnThisFrame = true;
	}
}
