using UnityEngine;

/// <summary>
/// Debug free camera, added to the main camera from the debug menu. While enabled the camera
/// leaves the player's rig: the mouse turns it and the movement buttons fly it along its own
/// axes, Run flying faster. Disabling it puts the camera back where the rig holds it.
/// </summary>
public class FreeCamera : MonoBehaviour
{
	public float lookSpeed = 3f;
	public float moveSpeed = 5f;
	public float runMultiplier = 3f;

	private float rotationX;
	private float rotationY;
	private Vector3 position;
	private Vector3 startLocalPos;
	private Quaternion startLocalRot;
	private MouseLook rigLook;

	/// <summary>
	/// Starts from where the camera is. The rig's mouse look is paused, so the mouse turns only
	/// this camera.
	/// </summary>
	private void OnEnable()
	{
		startLocalPos = transform.localPosition;
		startLocalRot = transform.localRotation;
		position = transform.position;
		Vector3 euler = transform.eulerAngles;
		rotationX = euler.y;
		// Euler x runs 0..360; pitch is kept as -90..90 with up positive.
		rotationY = euler.x > 180f ? 360f - euler.x : -euler.x;
		rigLook = transform.parent ? transform.parent.GetComponent<MouseLook>() : null;
		if (rigLook && rigLook.enabled)
		{
			rigLook.enabled = false;
		}
		else
		{
			rigLook = null;
		}
	}

	private void OnDisable()
	{
		transform.localPosition = startLocalPos;
		transform.localRotation = startLocalRot;
		if (rigLook)
		{
			rigLook.enabled = true;
		}
		rigLook = null;
	}

	/// <summary>
	/// Runs after the rig has moved, and sets the world pose kept here, so the parent's motion
	/// does not carry the camera. Unscaled time, so it also flies in slow motion.
	/// </summary>
	private void LateUpdate()
	{
		rotationX += Input.GetAxis("Mouse X") * lookSpeed;
		rotationY += Input.GetAxis("Mouse Y") * lookSpeed;
		rotationY = Mathf.Clamp(rotationY, -90f, 90f);
		Quaternion rotation = Quaternion.AngleAxis(rotationX, Vector3.up) * Quaternion.AngleAxis(rotationY, Vector3.left);

		InputManager input = MainGame.Get ? MainGame.Get.input : null;
		if (input)
		{
			Vector3 move = Vector3.zero;
			if (input.GetButton("Forward"))
				move += Vector3.forward;
			if (input.GetButton("Back"))
				move -= Vector3.forward;
			if (input.GetButton("Right"))
				move += Vector3.right;
			if (input.GetButton("Left"))
				move -= Vector3.right;
			float speed = moveSpeed * (input.GetButton("Run") ? runMultiplier : 1f);
			position += rotation * move.normalized * speed * Time.unscaledDeltaTime;
		}

		transform.position = position;
		transform.rotation = rotation;
	}
}
