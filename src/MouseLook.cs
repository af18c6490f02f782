/*
 * Drives the player camera. LateUpdate turns this transform from mouse and joystick input, and
 * setCameraZoom eases the main camera's local z between zoom steps, pulling it in when a sphere
 * cast finds geometry. Update casts a ray from the camera each frame to set the Player's
 * TargetObject and the stickier TargetedObject, and OnGUI draws the crosshair tinted by that
 * target. Zoom and ZoomTimed start a cinematic move toward a target, which LateUpdate runs through
 * Zooming in place of mouse look. When its timer ends, ResetCam restores the camera pose saved in
 * Start.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour
{
	
	public enum RotationAxes
	{
		MouseXAndY = 0,
		MouseX = 1,
		MouseY = 2
	}
	
	public enum ZoomStates
	{
		FPP = 0,
		Zoom_1 = 1,
		Zoom_2 = 2,
		Zoom_3 = 3,
		Zoom_4 = 4,
		Zoom_5 = 5,
		Zoom_6 = 6,
		Zoom_7 = 7,
		Zoom_8 = 8,
		Zoom_9 = 9
	}
	
	/// <summary>
	/// Crosshair offset in pixels from screen centre. It grows with mouse movement while mouse look
	/// is off and snaps back to zero when it is on.
	/// </summary>
	private Vector2	mPos = Vector2.zero;
	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float sensitivityX = 5F;
	public float sensitivityY = 5F;
	public float zoomSpeed = 5.0f;
	/// <summary>
	/// Zoom step asked for by wheel or stick; collisionZoom is the step actually used, which can be
	/// lower while geometry is in the way.
	/// </summary>
	public ZoomStates currentZoom = ZoomStates.Zoom_2;
	private ZoomStates collisionZoom = ZoomStates.Zoom_2;
	
	public float minimumX = -360F;
	public float maximumX = 360F;
	
	/// <summary>
	/// Time.time before which input is ignored again once the joystick zoom axis was pushed, so a
	/// held stick steps once per 0.1 s.
	/// </summary>
	float nextzoom;
	
	public float minimumY = -60F;
	public float maximumY = 60F;
	
	/// <summary>
	/// Target local z of the camera this frame, set from collisionZoom and possibly shortened by
	/// CameraCollisionCheck.
	/// </summary>
	float tempZoom;
	
	
	/// <summary>
	/// Accumulated pitch in degrees, clamped to minimumY..maximumY and applied negated, so with
	/// default limits the view tilts at most 60 degrees each way.
	/// </summary>
	private float rotationY = 0F;
	
	void Start ()
	{
		// Mask for the camera sphere cast, one bit per named layer.
		CameraCollisionLayer = 1 << LayerMask.NameToLayer("Walls") | 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Floors") | 1 << LayerMask.NameToLayer("Door") | 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Water") | 1 << LayerMask.NameToLayer("Window");
		
		// Scene names are tested in this order, so a name containing "Tutorial" gets the tutorial
		// planes even if it also contains Chapter02 or Level05; Level05 gets a 45 far plane both
		// inside and outside Chapter02.
		if (Application.loadedLevelName.Contains("Tutorial"))
		{
			Camera.main.nearClipPlane = 0.01f;
			Camera.main.farClipPlane = 100;
		}
		else if (Application.loadedLevelName.Contains("Chapter02"))
		{		
			if (Application.loadedLevelName.Contains("Level05"))
			{
				Camera.main.nearClipPlane = 0.1f;
				Camera.main.farClipPlane = 45;
			}
			else
			{
				Camera.main.nearClipPlane = 0.1f;
				Camera.main.farClipPlane = 500;
			}
		}
		else if (Application.loadedLevelName.Contains("Level05"))
		{
			Camera.main.nearClipPlane = 0.01f;
			Camera.main.farClipPlane = 45;
		}
		else
		{
			Camera.main.nearClipPlane = 0.01f;
			Camera.main.farClipPlane = 30;
		}
		
		// Make the rigid body not change rotation
		if (rigidbody)
		{
			rigidbody.freezeRotation = true;
		}
		Player.Get.Rotator = transform;
		
		// Saved once here; ResetCam puts the camera back to this local pose after each cinematic
		// zoom.
		startPos = Camera.main.transform.localPosition;
		startRot = Camera.main.transform.localRotation;
		
		if (Camera.main.GetComponent<CC_Wiggle>())
		{
			Destroy(Camera.main.GetComponent<CC_Wiggle>());
		}
	}
	
	void Update ()
	{
		
		// Profile sensitivity is scaled by ten, so a setting of 0.5 gives 5 degrees per unit of
		// mouse axis.
		sensitivityX = MainGame.Get.SelectedProfile.options.m_sensetivity * 10;
		sensitivityY = MainGame.Get.SelectedProfile.options.m_sensetivity * 10;
		
		if (Player.Get && MainGame.Get)
		{
			if (Player.Get.mLook && Camera.main)
			{
				// Outside the GAME menu state both targets are cleared and no ray is cast.
				if (MainMenu.Get.state != MainMenu.State.GAME)
				{
					Player.Get.TargetedObject = null;
					Player.Get.TargetObject = null;
					return;
				}
				
				MainTargetSelection();
			}
		}
	}
	
	void MainTargetSelection ()
	{
		if (MainGame.Get && MainGame.Get.CutsceneRunning)
		{
			return;
		}
		
		// Targets whose objects were deactivated are dropped before the new ray is tested.
		if (Player.Get && Player.Get.TargetedObject && !Player.Get.TargetedObject.gameObject.activeInHierarchy)
		{
			Player.Get.TargetedObject = null;
		}
		
		if (Player.Get && Player.Get.TargetObject && !Player.Get.TargetObject.gameObject.activeInHierarchy)
		{
			Player.Get.TargetObject = null;
		}
		
		// 30 unit ray from the camera centre; on a miss only TargetObject is cleared, so
		// TargetedObject keeps its last value.
		if (Player.Get && !Player.Get.GetGameOver && Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, 30f, MainGame.Get.RaycastMask))
		{
			if (Player.Get.TargetedObject && !Player.Get.TargetedObject.gameObject.activeSelf)
			{
				Player.Get.TargetedObject = null;
			}
			
			// A window does not stop targeting: the ray restarts 0.3 past the pane with the rest
			// of the 30 unit range, e.g. glass at 10 gives a second cast of 19.7 from 10.3, and a
			// hit there replaces hit.
			if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Window"))
			{
				// Raycast another time and see if we hit something
				if (Physics.Raycast(hit.point + (Camera.main.transform.forward * .3f), Camera.main.transform.forward, out hit, Mathf.Max(29.7f - hit.distance, .1f), MainGame.Get.RaycastMask))
				{
					Player.Get.TargetBehindGlass = true;
				}
				else
				{
					Player.Get.TargetObject = null;
				}
			}
			else if (Player.Get.TargetBehindGlass)
			{
				Player.Get.TargetedObject = null;
				Player.Get.TargetBehindGlass = false;
			}
			
			Player.Get.target = hit.point;
			
			// First check if u hit an item or enemy
			if (hit.transform && (hit.transform.GetComponent<Item>() || hit.transform.GetComponent<EnemyScript>() || hit.transform.GetComponent<BossScript>()))
			{
				Player.Get.TargetObject = hit.transform;
			}
			else if (hit.transform && (hit.transform.root.GetComponent<EnemyScript>() || hit.transform.root.GetComponent<BossScript>()))
			{
				Player.Get.TargetObject = hit.transform.root;
			}
			else
			{
				Player.Get.TargetObject = null;
			}
			
			// Each left click flips locked; while locked, TargetedObject is kept when the ray
			// leaves it.
			if(Input.GetMouseButtonDown(0))
			{
				locked = !locked;
				
				
			}
			
			// TargetedObject follows the same rules as TargetObject but only takes Items marked
			// Targetable; each new selection resets txtCol to transparent.
			if (Player.Get.TargetedObject != Player.Get.TargetObject)
			{
				if (hit.transform && ((hit.transform.GetComponent<Item>() && hit.transform.GetComponent<Item>().Targetable) || hit.transform.GetComponent<EnemyScript>() || hit.transform.GetComponent<BossScript>()))
				{
					Player.Get.TargetedObject = hit.transform;
					Player.Get.txtCol = new Color (0, 0, 0, 0);
				}
				else if (hit.transform && (hit.transform.root.GetComponent<EnemyScript>() || hit.transform.root.GetComponent<BossScript>()))
				{
					Player.Get.TargetedObject = hit.transform.root;
					Player.Get.txtCol = new Color (0, 0, 0, 0);
				}
				else if (!locked)
				{
					smalldelay = smalldelay - Time.deltaTime;
					if (smalldelay < 0)
					{
						Player.Get.TargetedObject = null;
						Player.Get.TargetBehindGlass = false;
						smalldelay = 0.5f;
					}
				}
			}
		}
		else
		{
			Player.Get.TargetObject = null;
		}
	}
	
	/// <summary>
	/// Extra pull-in subtracted from tempZoom; 0.25 in first person, so the camera settles at 0.3 -
	/// 0.25 = 0.05.
	/// </summary>
	private float heightChange;
	
	private Vector3 startPos;
	private Quaternion startRot;
	
	/// <summary>
	/// Seconds since the camera sphere cast last hit; after 0.15 s without a hit the used zoom
	/// returns to currentZoom.
	/// </summary>
	float zoomResetTime;
	
	private RaycastHit hit;
	
	public LayerMask CameraCollisionLayer
	{
		get;
		set;
	}
	
	/// <summary>
	/// Set while a cinematic zoom runs; LateUpdate then calls Zooming.
	/// </summary>
	private Transform zoomTarget;
	public float zoomTimer;
	private float zoomEffectSpeed = 1;
	
	/// <summary>
	/// Runs once per LateUpdate during a cinematic zoom, turning the camera toward the target
	/// collider's centre and moving it forward only while no wall lies between them; the timer
	/// counts down either way, so a blocked zoom still ends.
	/// </summary>
	void Zooming ()
	{
		HUD.Get.HudEnabled = false;
		Camera.main.GetComponent<Vignetting>().enabled = true;
		Camera.main.GetComponent<Vignetting>().blurSpread = 0;
		
		if (zoomTarget && zoomTarget.collider)
		{
			
			if (!Physics.Linecast(Camera.main.transform.position, zoomTarget.collider.bounds.center, MainGame.Get.WallsMask))
			{
				float dist = Vector3.Distance(zoomTarget.position, Camera.main.transform.position);
				// Speed grows with distance: 8 units at speed 5 gives 20, so with a 0.02 fixed
				// step each frame turns 40% of the remaining angle. Forward motion stops within 1
				// unit and is halved when lerpSpeed is 2 or less.
				float lerpSpeed = dist * 0.5f * zoomEffectSpeed;
				
				Quaternion lookRot = Quaternion.LookRotation(zoomTarget.collider.bounds.center - Camera.main.transform.position);
				Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, lookRot, Time.fixedDeltaTime * lerpSpeed);
				if (dist > 1)
				{
					if (lerpSpeed > 2f)
						Camera.main.transform.position += (Camera.main.transform.forward * (Time.fixedDeltaTime) * lerpSpeed);
					else
						Camera.main.transform.position += (Camera.main.transform.forward * (Time.fixedDeltaTime) * (lerpSpeed / 2));				
				}
			}
		}
		zoomTimer -= Time.fixedDeltaTime;
		
		// Ends on timeout or when MainGame reports escape for this component; the HUD comes back
		// only if it is not hidden.
		if (zoomTimer < 0 || MainGame.Get.CheckEscape(this))
		{
			
			if (!HUD.Get.Hidden)
			{
				HUD.Get.HudEnabled = true;
			}
			Camera.main.GetComponent<Vignetting>().enabled = false;
			
			ResetCam();
		}
	}
	
	/// <summary>
	/// Starts a cinematic zoom lasting time seconds, unless walls or floors block the line from the
	/// player's head to the target. It registers this component as a menu and stops player
	/// movement; ResetCam undoes both.
	/// </summary>
	public void ZoomTimed (Transform target, float time, float speed = 5)
	{
		
		if (Physics.Linecast(Player.Get.Head.position, target.position, MainGame.Get.WallsMask | 1 << LayerMask.NameToLayer("Floors")))
		{
			return;
		}
		
		MainGame.Get.AddMenu(this);
		if (Player.Get.GetComponent<PlayerMovement>())
		{
			Player.Get.GetComponent<PlayerMovement>().StopMovement(true);
		}
		Player.Get.CinematicZoom = true;
		zoomTarget = target;
		
		zoomTimer = time;
		zoomEffectSpeed = speed;
	}
	
	
	
	/// <summary>
	/// Same as ZoomTimed with a fixed 2 second duration.
	/// </summary>
	public void Zoom (Transform target, float speed = 5)
	{
		if (Physics.Linecast(Player.Get.Head.position, target.position, MainGame.Get.WallsMask | 1 << LayerMask.NameToLayer("Floors")))
		{
			return;
		}
		
		MainGame.Get.AddMenu(this);
		if (Player.Get.GetComponent<PlayerMovement>())
		{
			Player.Get.GetComponent<PlayerMovement>().StopMovement(true);
		}
		Player.Get.CinematicZoom = true;
		zoomTarget = target;
		
		zoomTimer = 2f;
		zoomEffectSpeed = speed;
	}
	
	public void CameraShaking()
	{
		
		
	}

	
	/// <summary>
	/// Ends a cinematic zoom: unregisters the menu, lets the player move, clears the target and
	/// restores the camera's local pose from Start.
	/// </summary>
	public void ResetCam ()
	{
		MainGame.Get.RemoveMenu(this);
		if (Player.Get.GetComponent<PlayerMovement>())
		{
			Player.Get.GetComponent<PlayerMovement>().StopMovement(false);
		}
		zoomTimer = 1;
		zoomTarget = null;
		Player.Get.CinematicZoom = false;
		
		Camera.main.transform.localPosition = startPos;
		Camera.main.transform.localRotation = startRot;
	}
	
	/// <summary>
	/// Mouse look needs mouse look on, no zoom target and a locked cursor; if Zooming ends the
	/// zoom, mouse look resumes in the same frame.
	/// </summary>
	void LateUpdate ()
	{
		if (Player.Get && MainGame.Get)
		{ 
			if (zoomTarget)
			{
				Zooming();
			}
			if (Player.Get.mLook && !zoomTarget && Screen.lockCursor)
			{
				Shakes();
				
				if (Camera.main && !MainGame.Get.CutsceneRunning)
				{
					
					if (axes == RotationAxes.MouseXAndY)
					{
						float joyX = Input.GetAxis("JoyAxisX");
						float joyY = Input.GetAxis("JoyAxisY");
						// Yaw starts from the current heading and has no clamp; joystick X is
						// added unscaled.
						float rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;
						
						rotationX = rotationX + joyX;
						
						if (MainGame.Get)
						{
							// The invert option keeps the mouse Y sign; by default it is flipped.
							if (MainGame.Get.SelectedProfile.options.m_invert)
							{
								rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
							}
							else
							{
								rotationY += Input.GetAxis("Mouse Y") * sensitivityY * -1;
							}
						}
						else
						{
							rotationY += Input.GetAxis("Mouse Y") + joyY * sensitivityY;
						}
						
						
						rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
						
						// Pitch is negated because a positive X euler angle tilts the view down.
						transform.eulerAngles = new Vector3(-rotationY, rotationX, 0);
						// Joystick pitch is added after the rotation is applied, so it shows next
						// frame and is clamped then.
						rotationY += joyY;
						setCameraZoom(Camera.main.transform);
					}
					else if (axes == RotationAxes.MouseX)
					{
						// MouseX mode only yaws relative to the current rotation; the last branch
						// only pitches and keeps the heading.
						transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
					}
					else
					{
						if (MainGame.Get)
						{
							if (MainGame.Get.SelectedProfile.options.m_invert)
							{
								rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
							}
							else
							{
								rotationY += Input.GetAxis("Mouse Y") * sensitivityY * -1;
							}
						}
						else
						{
							rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
						}
						
						rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
						transform.eulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// ShakeIntensity drops by ShakeDecay on each call, so an intensity of 1 shakes for about ten
	/// frames.
	/// </summary>
	private float ShakeDecay = 0.1f;
	private bool Shaking = false;
	private float ShakeIntensity = 0;
	private Quaternion OriginalRot;
	
	void Shakes()
	{
		if (ShakeIntensity > 0)
		{
			transform.position = Random.insideUnitSphere * ShakeIntensity * Time.deltaTime;
			// Each quaternion component of OriginalRot is offset by up to 5% of the intensity.
			transform.rotation = new Quaternion(OriginalRot.x + Random.Range(-ShakeIntensity, ShakeIntensity) * .05f,
												OriginalRot.y + Random.Range(-ShakeIntensity, ShakeIntensity) * .05f,
												OriginalRot.z + Random.Range(-ShakeIntensity, ShakeIntensity) * .05f,
												OriginalRot.w + Random.Range(-ShakeIntensity, ShakeIntensity) * .05f);
			ShakeIntensity -= ShakeDecay;
		}
		else if(Shaking)
		{
			Shaking = false;
		}
	}
	
	/// <summary>
	/// Turns off every skinned mesh renderer under this object; used in first person so the body
	/// does not block the view.
	/// </summary>
	void HidePlayer ()
	{
		SkinnedMeshRenderer[] rends = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer rend in rends)
		{
			rend.renderer.enabled = false;	
		}
	}
	
	private void ShowPlayer ()
	{
		SkinnedMeshRenderer[] rends = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer rend in rends)
		{
			rend.renderer.enabled = true;
		}
	}
	
	/// <summary>
	/// Reads zoom input, maps collisionZoom to a distance, lets CameraCollisionCheck shorten it,
	/// then eases trans toward that local z with x fixed at 0 and y at 0.5.
	/// </summary>
	void setCameraZoom (Transform trans)
	{
		if (Time.time > nextzoom)
		{
			if (Input.GetAxis ("JoyAxis3") < -.8f || Input.GetAxis("JoyAxis3") > 0.8f)
			{
				nextzoom = Time.time + 0.1f;
			}
		
			// Cleared only when input is allowed, so during the 0.1 s wait it keeps last frame's
			// value.
			heightChange = 0;
			// Wheel forward or stick below -0.8 steps in toward FPP; the other direction steps out
			// and stops at Zoom_8, so Zoom_9 is never picked here.
			if (Input.GetAxis("Mouse ScrollWheel") > 0 || Input.GetAxis("JoyAxis3") < -0.8f)
			{
				if (currentZoom > ZoomStates.FPP)
				{
					currentZoom--;
				}
			}
			else if (Input.GetAxis("Mouse ScrollWheel") < 0 || Input.GetAxis ("JoyAxis3") > 0.8f)
			{
				if (currentZoom < ZoomStates.Zoom_8)
				{
					currentZoom++;
				}
			}
		}
		if (collisionZoom != ZoomStates.FPP)
		{
			ShowPlayer();
		}
		// Zoom_8 maps to 9 units; Zoom_9 has no case and leaves tempZoom unchanged.
		switch (collisionZoom)
		{
			case ZoomStates.FPP:
				HidePlayer();
				
				tempZoom = 0.3f;
				heightChange = 0.25f;
				break;
			case ZoomStates.Zoom_1:
				tempZoom = 1;
				break;
			case ZoomStates.Zoom_2:
				tempZoom = 2;
				break;
			case ZoomStates.Zoom_3:
				tempZoom = 3;
				break;
			case ZoomStates.Zoom_4:
				tempZoom = 4;
				break;
			case ZoomStates.Zoom_5:
				tempZoom = 5;
				break;
			case ZoomStates.Zoom_6:
				tempZoom = 6;
				break;
			case ZoomStates.Zoom_7:
				tempZoom = 7;
				break;
			case ZoomStates.Zoom_8:
				tempZoom = 9;
				break;
			default:
				break;
		}
		// Runs after the switch so a hit shortens the distance in this same frame.
		if(trans)
		{
			CameraCollisionCheck(trans);
		}
		// Moving in is faster for bigger gaps, counting any gap under 1 as 1: from z 5 toward 2
		// the gap 3 doubles to 6, so with zoomSpeed 5 the step is 30 units per second. Moving out
		// always uses 10.
		if (tempZoom < trans.localPosition.z)
		{
			float difference = trans.localPosition.z - tempZoom;
			difference = Mathf.Max(difference, 1) * 2;
			trans.localPosition = new Vector3(0,0.5f,Mathf.MoveTowards(trans.localPosition.z, tempZoom - heightChange, Time.deltaTime * zoomSpeed * difference));
		}
		else
		{
			trans.localPosition = new Vector3(0,0.5f,Mathf.MoveTowards(trans.localPosition.z, tempZoom - heightChange, Time.deltaTime * zoomSpeed * 2));
		}
	}
	
	void OnGUI ()
	{
		if (Player.Get)
		{
			if (!Player.Get.mLook)
			{
				// While mouse look is off the crosshair drifts 2 pixels per unit of mouse axis.
				mPos += new Vector2(Input.GetAxis("Mouse X"), -Input.GetAxis("Mouse Y")) * 2f;
			}
			else
			{
				mPos = Vector2.zero;
			}
			
			
			
			
			// A Targetable item under the ray tints the crosshair green within 2 units and red
			// further away.
			if (Player.Get.TargetObject && Player.Get.TargetObject.GetComponent<Item>() && Player.Get.TargetObject.GetComponent<Item>().Targetable)
			{
				if (Player.Get.TargetObjectDist < 2)
				{
					GUI.color = Color.green;
				}
				else
				{
					GUI.color = Color.red;
				}
			}
			else 
			{
				GUI.color = Color.white;
			}
			
			if (HUD.Check() && Screen.lockCursor && HUD.Get.cursorVisible)
			{
				// The 32 pixel texture is offset by 16 so its centre sits on the cursor point.
				GUI.DrawTexture (new Rect (Screen.width / 2 + mPos.x - 16 , Screen.height / 2 + mPos.y - 16 , 32, 32), HUD.Get.Cursor);
			}
		
			// Reset so later GUI drawing is not tinted.
			GUI.color = Color.white;
			
			// ItemHandler gets the cursor point in GUI coordinates, y down.
			Player.Get.GetComponent<ItemHandler>().cursorPos = new Vector2(Screen.width / 2 + mPos.x, Screen.height / 2 + mPos.y);
			
			
		}	
	}
	
	/// <summary>
	/// Casts a 0.1 radius sphere from the camera's parent along its forward axis, currentZoom + 1.5
	/// long. Any hit sets collisionZoom to the floor of tempZoom and restarts the reset timer.
	/// Example: at Zoom_3 the cast is 4.5 long; a hit at 2.7 is under 4, so tempZoom becomes 2.7
	/// and collisionZoom becomes Zoom_2.
	/// </summary>
	void CameraCollisionCheck (Transform trans)
	{
		if (trans == null || trans.parent == null)
		{
			return;
		}
		Vector3 camPos = trans.parent.position;
		RaycastHit hit; // information about what we hit
		Ray ray = new Ray(camPos, trans.parent.forward); // ray to see if we're hitting anything
		if (Physics.SphereCast(ray, 0.1f, out hit, (int)currentZoom + 1.5f, CameraCollisionLayer))
		{
			if (hit.distance < (int)currentZoom + 1)
			{
				tempZoom = hit.distance;
			}
			collisionZoom = (ZoomStates)(int)Mathf.Floor(tempZoom);
			// reset the zoom reset timer
			zoomResetTime = 0f;
		}
		else
		{
			zoomResetTime += Time.deltaTime;
			if (zoomResetTime > 0.15f)
			{
				collisionZoom = currentZoom;
			}
		}
	}
	
	
	/// <summary>
	/// Flipped by left click in MainTargetSelection.
	/// </summary>
	bool locked = false;
	
	/// <summary>
	/// Seconds of looking away before an unlocked TargetedObject is cleared.
	/// </summary>
	float smalldelay = 0.5f;

}
