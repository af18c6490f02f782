using UnityEngine;

/// <summary>
/// Swings a door item open and shut about its hinge, the door's pivot, around the up axis. A door
/// opens a quarter turn to the side that dirInt names (0 north, 1 east, 2 south, 3 west), or for any
/// other value away from whoever opens it, and closes back to the rotation it started in.
/// </summary>
public class DoorTorque : MonoBehaviour
{
	public enum DoorState
	{
		CLOSED,
		OPEN
	}

	public DoorState doorState = DoorState.CLOSED;
	/// <summary>
	/// The side the door opens to; see Item.openDir.
	/// </summary>
	public int dirInt = 0;

	private Quaternion closedRot;
	private float angle;
	private float targetAngle;
	private bool initialized;
	// Degrees a door swings per second.
	private float swingSpeed = 180f;
	private float openAngle = 90f;

	/// <summary>
	/// Takes the current rotation as the closed one.
	/// </summary>
	public void Init()
	{
		closedRot = transform.rotation;
		angle = 0f;
		targetAngle = 0f;
		doorState = DoorState.CLOSED;
		initialized = true;
	}

	void Start()
	{
		if (!initialized)
		{
			Init();
		}
	}

	void Update()
	{
		if (!initialized || Mathf.Approximately(angle, targetAngle))
		{
			return;
		}
		angle = Mathf.MoveTowards(angle, targetAngle, swingSpeed * Time.deltaTime);
		Quaternion rot = closedRot * Quaternion.AngleAxis(angle, Vector3.up);
		if (rigidbody && !rigidbody.isKinematic)
		{
			rigidbody.MoveRotation(rot);
		}
		else
		{
			transform.rotation = rot;
		}
	}

	/// <summary>
	/// Opens a closed door, closes an open one.
	/// </summary>
	public void OpenClose(Transform obj)
	{
		if (doorState == DoorState.CLOSED)
		{
			Open(obj);
		}
		else
		{
			Close();
		}
	}

	public void Open(Transform obj)
	{
		if (!initialized)
		{
			Init();
		}
		if (doorState == DoorState.OPEN)
		{
			return;
		}
		Vector3 side;
		switch (dirInt)
		{
			case 0: side = Vector3.forward; break;
			case 1: side = Vector3.right; break;
			case 2: side = Vector3.back; break;
			case 3: side = Vector3.left; break;
			default:
				side = obj ? transform.position - obj.position : closedRot * Vector3.forward;
				break;
		}
		targetAngle = SwingSign(side) * openAngle;
		doorState = DoorState.OPEN;
	}

	public void Close()
	{
		if (!initialized)
		{
			Init();
		}
		targetAngle = 0f;
		doorState = DoorState.CLOSED;
	}

	/// <summary>
	/// Closes the door when obj stands on the side it opened to, pushing it shut; from the other side
	/// the door is left as it is.
	/// </summary>
	public void CloseD(Transform obj)
	{
		if (doorState == DoorState.CLOSED)
		{
			return;
		}
		if (obj)
		{
			Vector3 toObj = obj.position - transform.position;
			if (Vector3.Dot(LeafOffset(targetAngle), toObj) < 0f)
			{
				return;
			}
		}
		Close();
	}

	/// <summary>
	/// Which way to swing so the door's leaf moves towards side: +1 or -1.
	/// </summary>
	float SwingSign(Vector3 side)
	{
		side.y = 0f;
		Vector3 closedLeaf = LeafOffset(0f);
		float plus = Vector3.Dot(LeafOffset(openAngle) - closedLeaf, side);
		float minus = Vector3.Dot(LeafOffset(-openAngle) - closedLeaf, side);
		return plus >= minus ? 1f : -1f;
	}

	/// <summary>
	/// Where the middle of the door lies from its hinge at the given swing; a door with its pivot in
	/// the middle is taken to reach out along its right side.
	/// </summary>
	Vector3 LeafOffset(float swing)
	{
		Vector3 local = Vector3.right;
		if (collider)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (collider.bounds.center - transform.position);
			c.y = 0f;
			if (c.sqrMagnitude > 0.0001f)
			{
				local = c;
			}
		}
		return closedRot * Quaternion.AngleAxis(swing, Vector3.up) * local;
	}
}
