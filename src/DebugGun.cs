/*
 * Debug tool for the main camera. It survives scene loads and, when freeroam is on, lets the
 * camera fly with mouse look and the movement axes. On a left click it ragdolls whatever ragdoll
 * root lies under the cursor with a forward and upward push whose strength is force, which the
 * keypad plus and minus keys change at 100 per second.
 */
using System;
using UnityEngine;

public class DebugGun : MonoBehaviour
{
	private float rotationX;

	private float rotationY;

	public bool SlowMotion;

	public bool freeroam;

	private float lookSpeed = 1f;

	private float moveSpeed = 5f;

	public float force = 20f;

	public DebugGun()
	{
	}

	private void Awake()
	{
		// Only the copy on the main camera is kept; any other is destroyed in Awake.
		if (Camera.main.transform != base.transform)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void Start()
	{
		UnityEngine.Object.DontDestroyOnLoad(this);
	}

	private void LateUpdate()
	{
		// Look, movement and force keys are ignored for the first 2 s and whenever freeroam is
		// off.
		if (Time.time < 2f || !this.freeroam)
		{
			return;
		}
		this.rotationX += Input.GetAxis("Mouse X") * this.lookSpeed;
		this.rotationY += Input.GetAxis("Mouse Y") * this.lookSpeed;
		// Pitch is clamped to straight up or down; yaw turns around world up, and pitch is applied
		// after it around local left.
		this.rotationY = Mathf.Clamp(this.rotationY, -90f, 90f);
		base.transform.localRotation = Quaternion.AngleAxis(this.rotationX, Vector3.up);
		base.transform.localRotation = base.transform.localRotation * Quaternion.AngleAxis(this.rotationY, Vector3.left);
		base.transform.position += base.transform.forward * this.moveSpeed * Input.GetAxis("Vertical") * 0.01f;
		base.transform.position += base.transform.right * this.moveSpeed * Input.GetAxis("Horizontal") * 0.01f;
		if (Input.GetKey(KeyCode.KeypadPlus))
		{
			this.force += Time.deltaTime * 100f;
		}
		if (Input.GetKey(KeyCode.KeypadMinus))
		{
			this.force -= Time.deltaTime * 100f;
		}
	}

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			this.Shoot();
		}
	}

	private void SlowMo()
	{
		Time.timeScale += Input.GetAxis("Mouse ScrollWheel");
		Time.fixedDeltaTime = 0.02f * Time.timeScale;
	}

	private void Shoot()
	{
		RaycastHit hit;
		Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
		if (Physics.Raycast(r, out hit) && hit.transform.root.GetComponent<Ragdoll>())
		{
			// The push is forward plus half of up, times force, e.g. force 20 gives 20 forward and
			// 10 up.
			hit.transform.root.GetComponent<Ragdoll>().EnableRagdoll((base.transform.forward + Vector3.up * 0.5f) * this.force);
		}
	}
}
