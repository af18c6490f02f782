using UnityEngine;

/// <summary>
/// Keeps a body hanging on the hooked item it was hit by. The body follows StuckTo, keeping the
/// place it had against it when it was caught, and is turned to the frame built on StuckTo's
/// RelForward and RelAxis, turned by off.
/// </summary>
public class RigidStuckTo : MonoBehaviour
{
	public Transform StuckTo;
	/// <summary>
	/// Up and forward directions in StuckTo's own space that the body's rotation is built on.
	/// </summary>
	public Vector3 RelAxis = Vector3.up;
	public Vector3 RelForward = Vector3.forward;
	public Quaternion off = Quaternion.identity;

	private Vector3 relPos;
	private bool caught;

	Quaternion Frame()
	{
		return Quaternion.LookRotation(StuckTo.TransformDirection(RelForward), StuckTo.TransformDirection(RelAxis)) * off;
	}

	void Catch()
	{
		relPos = StuckTo.InverseTransformPoint(transform.position);
		caught = true;
		if (rigidbody)
		{
			rigidbody.isKinematic = true;
		}
	}

	void LateUpdate()
	{
		if (!StuckTo)
		{
			return;
		}
		if (!caught)
		{
			Catch();
		}
		transform.rotation = Frame();
		transform.position = StuckTo.TransformPoint(relPos);
	}
}
