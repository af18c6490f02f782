/*
 * Drives a CharacterController from keyboard or joystick input through an Animator. Update calls
 * Walking, which eases h and v toward the pressed direction and writes them to the Speed and
 * Strafe parameters. It then calls Turning, which feeds the signed camera angle into Direction.
 * OnAnimatorMove reads Speed and Strafe back, scales them for sneaking, running and cycling, turns
 * the body toward the camera's view and moves the controller. checkFalling adds downward velocity
 * and tracks airtime, while StopMovement and cutscenes halt input and ragdolling halts the move
 * step.
 */
using UnityEngine;


public class PlayerMovement : MonoBehaviour
{

	private int SneakHash;
	private int RunHash;
	private int SpeedHash;
	private int StrafeHash;
	public float turnSpeed = 50f;

	public Animator animator;
	public Ragdoll ragdoll;
	float targetTurn;
	Quaternion targetRotation;
	
	public bool stopMovement;
	
	Vector3 moveDirection = Vector3.zero;

	bool sneak;
	public bool run;
	CharacterController controller;

	public float h;
	float v;
	
	Vector3 lastvalue = Vector3.zero;
	Vector3 currentvalue = Vector3.zero;
	int hits;
	bool grounded;
	float airtime;
	/// <summary>
	/// The test uses the sum, so equal and opposite inputs, such as h 1 with v -1, report not
	/// moving.
	/// </summary>
	public bool is_moving { get { if (Mathf.Abs(v + h) > 0.0f) return true; return false;}}
	
	
	float realspeed;
	float nextspeed;
	float fallcounter;
	
	Vector3 debugPoint;

	Transform trackedTrans;

	void Awake()
	{

		ragdoll = GetComponent<Ragdoll>();
	}

	void Start()
	{
		SneakHash = Animator.StringToHash("Sneak");
		RunHash = Animator.StringToHash("Run");
		SpeedHash = Animator.StringToHash("Speed");
		StrafeHash = Animator.StringToHash("Strafe");

		
		controller = this.GetComponent<CharacterController>();
		animator = this.GetComponent<Animator>();
		ragdoll = GetComponent<Ragdoll>();
		if (animator.layerCount >= 2)
			animator.SetLayerWeight(1, 0.0f);
		
		RaycastHit hit;
		if(Physics.Raycast(transform.position+Vector3.up*0.5f, Vector3.down, out hit, 3, Player.Get.FloorLayer))
			debugPoint = hit.point;
		else
			debugPoint = transform.position;
		// The four layers combined here are used by checkFalling's ground sphere casts.
		checkMask = (1 << LayerMask.NameToLayer("Floors")) | (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("Enemy")) | (1 << LayerMask.NameToLayer("EnemyBase"));
	}

	public void StopMovement(bool state = true)
	{

		stopMovement = state;
	}

	LayerMask checkMask;
	void Update()
	{
		// Cutscenes skip Update entirely, so the animator parameters keep their last values.
		if(MainGame.Get && MainGame.Get.CutsceneRunning)
			return;
    
		// Zeroing Speed and Strafe lets the animation settle; OnAnimatorMove also returns early
		// while stopMovement is set.
		if(stopMovement && animator)
		{
			animator.SetFloat("Speed", 0);
			animator.SetFloat("Strafe", 0);
			return;
			
			
		}

		
		
		if(animator && enabled)
		{
			Walking();
			Turning();
			
			if(Player.Get)
			{
				Player.Get.sneaking = sneak;
				Player.Get.running = run;
			}
		}
		
	}

	void Walking()
	{
		//sneak
		sneak = MainGame.Get.input.GetButton("Sneak");

		// Run is ignored while sneaking.
		run = MainGame.Get.input.GetButton("Run") && (!sneak);

		animator.SetBool("Sneak", sneak);

		animator.SetBool("Run", run);

		

		if (MainGame.Get.input.GetButton("Right"))
		{
			if(Player.Get && !Player.Get.cycling)
				h = Mathf.LerpAngle(h, 1, Time.deltaTime*turnSpeed);
			else
				if (h < 1)
					h += Time.deltaTime * 10.0f;
		}
		else if (MainGame.Get.input.GetButton("Left"))
		{
			if (h > -1)
				h -= Time.deltaTime * 10.0f;
			
			if(Player.Get && !Player.Get.cycling)
				h = Mathf.LerpAngle(h, -1, Time.deltaTime*turnSpeed);
			else
				if (h < 1)
					h += Time.deltaTime * 10.0f;
	     
		}
		else
		{
			if (h < 0 || h >0)
			{
				// Released input decays h toward 0 and snaps it to 0 below 0.1, so Strafe does not
				// linger at tiny values.
				h = Mathf.Lerp(h, 0, Time.deltaTime * 10.0f);
				if (Mathf.Abs(h) < 0.1f)
					h = 0;
			}
		}

		if (MainGame.Get.input.GetButton("Forward"))
		{
			// v moves by 10 per second, so it takes about 0.1 s to reach full input. One step can
			// overshoot 1 (0.95 plus 0.2 gives 1.15), hence the clamp when Speed is written.
			if (v < 1)
				v += Time.deltaTime * 10f;

		}
		else if (MainGame.Get.input.GetButton("Back"))
		{
			if (v > -1)
				v -= Time.deltaTime * 10f;


		}
		else
		{
			if (v < 0 || v > 0)
				v = Mathf.Lerp(v, 0, Time.deltaTime * 10f);
		}

		if (MainGame.Get.input.JoysticAttached)
		{
			// Joystick axes override the keyboard values only while the main menu is in GAME state
			// and no menus are stacked.
			if(Input.GetAxis("Vertical")!=0 || Input.GetAxis("Horizontal") !=0f )
			{
				if(MainMenu.Get.state == MainMenu.State.GAME && MainGame.Get.MenuStack.Count == 0)
				{
				v = Input.GetAxis("Vertical");
				h = Input.GetAxis("Horizontal");
				}
			}
		}

		// Cycling disables strafing.
		if(Player.Get && Player.Get.cycling)
		{
			h = 0;

		}

		//check walls
		RaycastHit hit = new RaycastHit();
		// The wall check runs only when the character faces within 70 degrees of the camera's
		// horizontal forward. It casts a 0.1-radius sphere 0.2 ahead from the collider centre.
		if(Vector2.Angle(Camera.main.transform.forward.xz(), transform.forward.xz()) < 70)
		{
			if(v > 0 && Physics.SphereCast(new Ray(transform.collider.bounds.center, transform.forward), 0.1f, out hit, 0.2f, MainGame.Get.WallsMask))
			{hits++;
			if(hits > 20)
			v = 0;
			}
			else
				hits = 0;
		}





		if (sneak)
		{
			// Sneaking forbids backing up, and forward motion above 0.1 cancels strafe.
			v = Mathf.Max(v, 0);	

			if(v > 0.1f)
				h = 0;
		}

		animator.SetFloat("Speed", Mathf.Clamp(v, -1, 1));
		animator.SetFloat("Strafe",h);
	}

	public bool IsGrounded()
	{
		return grounded;
	}

	void OnAnimatorMove()
	{

		// Because this callback exists, movement comes from the Speed and Strafe parameters rather
		// than from animation root motion.
		if (!Camera.main)
			return;

		if (stopMovement || ragdoll.ragdolled)
		{
			return;
		}
   
		if (!animator)
			return;



		// Doubling gives 2 units per second at full input before the sneak, run and cycle
		// modifiers.
		float val = animator.GetFloat(SpeedHash) *2;
		float valStrafe = animator.GetFloat(StrafeHash)* 2;

		Vector3 lookPoint = Camera.main.transform.position + Camera.main.transform.forward * 10;
		Vector3 dir = lookPoint - transform.position;
		dir.y = 0;
		dir.Normalize();
    
        // The body turns toward the camera's look direction only while either value exceeds 0.1 in
        // magnitude.
        if(val > 0.1f || val < -0.1f || valStrafe > 0.1f || valStrafe < -0.1f)
		transform.forward = Vector3.Slerp(transform.forward, dir, turnSpeed*Time.deltaTime);




       
		if (animator.GetBool(SneakHash))
		{
			if (val > 0)
			{
				// Sneaking forward thirds both values, so full input gives about 0.67 units per
				// second.
				val = val / 3;

				valStrafe = valStrafe / 3;
			}
		}
		else if (animator.GetBool(RunHash))
		{

			// Running multiplies strafe by 1.35 when moving forward or back faster than 0.5, and
			// by 2 otherwise. Forward input above 0.5 is doubled, giving 4 units per second at
			// full input.
			if (Mathf.Abs(val) > 0.5f)
			{
				
				valStrafe *= 1.35f;
        }
        else
		{
			valStrafe *= 2;
		}
			if (val > 0.5f )
			{
				val *= 2;
				
			
			}
		}

		currentvalue = transform.position;
		if (lastvalue != currentvalue)
		{
			// realspeed is the distance covered between position changes, sampled at most once per
			// second.
			if (Time.time > nextspeed)
			{
				realspeed = Vector3.Distance(currentvalue, lastvalue);
				nextspeed = Time.time + 1;
        }

			lastvalue = currentvalue;
		}



		if(Player.Get.cycling)
		{
			
		// The cycling boost applies after the sneak and run scaling.
		val *= 1.5f;	
			
		}
		
		moveDirection = new Vector3(valStrafe, 0, val);
		// checkFalling sets the vertical component while the vector is still local, before
		// TransformDirection turns it into world space.
		checkFalling();
		moveDirection = transform.TransformDirection(moveDirection);
		controller.Move(moveDirection * Time.deltaTime);
	}



	void OnGUI()
	{
	}

	void ContinueMovement()
	{


		StopMovement(false);
	}

	void Turning()
	{
		// targetTurn eases toward the signed camera angle at the turnSpeed rate.
		targetTurn = Mathf.Lerp(targetTurn, GetTurnAngle(), Time.deltaTime * turnSpeed);
		
		
		
		animator.SetFloat("Direction", targetTurn);


	}






	void OnDrawGizmos () {
		if(Player.Get)
		{
			Gizmos.DrawWireSphere(Player.Get.target, 0.25f);
			Gizmos.DrawWireSphere(transform.position + Vector3.up, 0.25f);
		}
	}


	
	float GetTurnAngle()
	{
		if (!Camera.main)
			return 0;


		Vector3 lookPoint = Camera.main.transform.position + Camera.main.transform.forward*10;
		
		// Up crossed with forward points to the character's right, so a positive dot product means
		// the look point lies to the right. For example, a camera looking 30 degrees right returns
		// +30.
		Vector3 axis = Vector3.Cross(transform.up, transform.forward);
		// Both ends sit one unit above the character's feet, so dir is horizontal.
		Vector3 dir = new Vector3(lookPoint.x, transform.position.y + Vector3.up.y, lookPoint.z) - (transform.position + Vector3.up);
		float angle = Vector3.Angle(dir, transform.forward);
		float angleDir = (Vector3.Dot(dir, axis) > 0) ? 1.0f : -1.0f;

		return angleDir * angle;
		
	}
	
	public void checkFalling()
	{
    
		// Climbing counts as grounded and skips fall tracking.
		if (Player.Get.climbing)
		{
			grounded = true;
			return;
		}
    
    
    // While ragdolled, ground checks follow the hips bone instead of the root.
    if(ragdoll && ragdoll.ragdolled && trackedTrans == transform)
      trackedTrans = animator.GetBoneTransform(HumanBodyBones.Hips);
    else if(!ragdoll.ragdolled)
      trackedTrans = transform;
      
      
		RaycastHit hit;
    // The ground probe casts a 0.2-radius sphere from 0.4 above the tracked point, reaching 0.3
    // downward.
    if(Physics.SphereCast(trackedTrans.position + Vector3.up*0.4f, 0.2f, Vector3.down, out hit, 0.3f, checkMask))
		{
      //just hit the ground, add speed to downward velocity
            if(hit.distance > 0.1f)
		   moveDirection.y = -5f;

				
      // Landing after airtime above 1 shakes the camera and spawns the Hitground effect. Above 3,
      // it also clears layer 3 and calls LethalItemHit with the head bone.
      if(airtime > 1)
			{
			CamEffects.Get.CamShake(75, 0.25f, 5f);
			Instantiate(MainGame.Get.Hitground, trackedTrans.position, Quaternion.identity);
			}

if(airtime > 3)
{
animator.SetLayerWeight(3, 0);
Player.Get.LethalItemHit(animator.GetBoneTransform(HumanBodyBones.Head));

}



						airtime = 0;

				grounded = true;
		}
		else
		{
			grounded = false;
		}
		
		if (!grounded)
		{
			// Airborne, the controller falls at a constant 5 units per second.
			moveDirection.y = -5f;

			// Layer 3 fades in at 5 per second once airtime exceeds 1.
			if(animator.layerCount >= 3)
				if(animator.GetLayerWeight(3) < 1 && airtime > 1)
				animator.SetLayerWeight(3, animator.GetLayerWeight(3) + Time.deltaTime*5);

			if(Physics.SphereCast( trackedTrans.position + Vector3.up*0.4f, 0.3f, Vector3.down, out hit, 10, checkMask))
			{
				// airtime holds the largest distance to ground seen during the fall, not seconds.
				// Stepping off a 4-unit ledge gives about 4, so landing triggers the shake and the
				// lethal hit. Above 5 the player ragdolls and the game ends, and with nothing
				// found within 10, airtime becomes 20.
				if(hit.distance > airtime)
					airtime = hit.distance;


          	if(airtime > 5)
					{
            if(!Player.Get.raggy)
            {
						Player.Get.SetRagdoll(true);
              Player.Get.AttachToCycle();
            }
              
              Player.Get.GameOver(5);
					}

			}
			else
			{
				//NOTHING UNDER FALLING == DEATH
				airtime = 20;
			}
			
		}
		else
		{
			// On the ground, layer 3 fades back out at 5 per second.
			if(animator.layerCount >= 2)
				if(animator.GetLayerWeight(3) > 0)
			animator.SetLayerWeight(3, animator.GetLayerWeight(3) - Time.deltaTime*5);
		}
	}
}
