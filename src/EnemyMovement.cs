using UnityEngine;

/// <summary>
/// Walks an enemy through its NavMeshAgent, turns it on the spot and feeds the animator's "Speed"
/// and "Direction". EnemyScript and BossScript only talk to the agent through this wrapper, apart
/// from reading its path and speed.
/// </summary>
public class EnemyMovement : MonoBehaviour
{
	/// <summary>
	/// The wrapped agent; callers read its path, destination and speed directly.
	/// </summary>
	[HideInInspector]
	public NavMeshAgent nav;

	/// <summary>
	/// Walking speed. Running is five times this (EnemyScript.Run), and Slip tells walking from
	/// running by comparing it with speed: a walk must stay under 1.3 and a run under 3.6.
	/// </summary>
	public float MovementSpeed = 0.7f;

	/// <summary>
	/// Set by Stop and cleared by Continue; while set the agent stands still and the patrol loop
	/// waits.
	/// </summary>
	[HideInInspector]
	public bool stopMovement;

	/// <summary>
	/// True while a turn asked for by TurnTowards is still going on. Callers may clear it to drop the
	/// turn.
	/// </summary>
	[HideInInspector]
	public bool Turning;

	private float wantedSpeed;
	private Vector3 turnDir = Vector3.zero;
	private Animator animatr;
	// Degrees per second when turning on the spot.
	private float turnSpeed = 180f;
	// Facing within this many degrees counts as done.
	private float facingAngle = 5f;
	// Extra distance over the stopping distance that still counts as arrived.
	private float arriveTolerance = 0.1f;

	/// <summary>
	/// The speed wanted now. Setting it passes it on to the agent at once; the agent's own speed may
	/// then be changed directly, as the grab walk does.
	/// </summary>
	public float speed
	{
		get { return wantedSpeed; }
		set
		{
			wantedSpeed = value;
			if (nav)
			{
				nav.speed = value;
			}
		}
	}

	void Awake()
	{
		nav = GetComponent<NavMeshAgent>();
		if (!nav)
		{
			nav = gameObject.AddComponent<NavMeshAgent>();
		}
		animatr = GetComponent<Animator>();
		// Guards keep off jump links (window drops) until ToggleJump lets them take those.
		int jump = NavMesh.GetNavMeshLayerFromName("Jump");
		if (jump >= 0)
		{
			nav.walkableMask &= ~(1 << jump);
		}
	}

	void Start()
	{
		speed = MovementSpeed;
	}

	void Update()
	{
		if (!nav)
		{
			return;
		}

		float direction = 0f;
		if (Turning)
		{
			// A turn waits until the walk is over, so a turn asked for together with a destination
			// is made on arrival.
			if (stopMovement || AgentDone())
			{
				float angle = SignedAngle(turnDir);
				float step = turnSpeed * Time.deltaTime;
				if (Mathf.Abs(angle) <= Mathf.Max(step, facingAngle))
				{
					transform.rotation = Quaternion.LookRotation(turnDir);
					Turning = false;
				}
				else
				{
					transform.Rotate(Vector3.up, Mathf.Sign(angle) * step, Space.World);
					direction = SignedAngle(turnDir);
				}
			}
			else
			{
				direction = SignedAngle(turnDir);
			}
		}
		else if (nav.enabled && !stopMovement && !AgentDone())
		{
			direction = SignedAngle(nav.steeringTarget - transform.position);
		}

		if (animatr && animatr.enabled)
		{
			float vel = nav.enabled ? new Vector3(nav.velocity.x, 0f, nav.velocity.z).magnitude : 0f;
			animatr.SetFloat("Speed", vel);
			animatr.SetFloat("Direction", direction);
		}
	}

	public void SetDestination(Vector3 pos)
	{
		// A new walk replaces a turn that was still waiting for the last one to end.
		Turning = false;
		if (nav && nav.enabled && nav.gameObject.activeInHierarchy)
		{
			nav.SetDestination(pos);
		}
	}

	public void SetDestination(Transform target)
	{
		if (target)
		{
			SetDestination(target.position);
		}
	}

	/// <summary>
	/// Asks for a turn to face dir on the ground plane and returns true once the body faces it. Until
	/// then Turning is set and the turn is made in Update, so the call may be repeated every frame or
	/// made once and waited on through Turning.
	/// </summary>
	public bool TurnTowards(Vector3 dir)
	{
		dir.y = 0f;
		if (dir.sqrMagnitude < 0.0001f)
		{
			Turning = false;
			return true;
		}
		turnDir = dir.normalized;
		if (Mathf.Abs(SignedAngle(turnDir)) <= facingAngle)
		{
			Turning = false;
			return true;
		}
		Turning = true;
		return false;
	}

	/// <summary>
	/// True when there is nothing left to walk: no agent, no path, or within the stopping distance.
	/// A stopped agent short of its destination is not done.
	/// </summary>
	public bool AgentDone()
	{
		if (!nav || !nav.enabled || !nav.gameObject.activeInHierarchy)
		{
			return true;
		}
		if (nav.pathPending)
		{
			return false;
		}
		if (!nav.hasPath)
		{
			return true;
		}
		return nav.remainingDistance <= nav.stoppingDistance + arriveTolerance;
	}

	public void Stop()
	{
		stopMovement = true;
		if (nav && nav.enabled)
		{
			nav.Stop();
		}
	}

	public void Continue()
	{
		stopMovement = false;
		if (nav && nav.enabled)
		{
			nav.Resume();
		}
	}

	/// <summary>
	/// Lets the agent use jump links, or keeps it off them again. A guard going mad gets them, so its
	/// madness loop can lead it out of a window.
	/// </summary>
	public void ToggleJump()
	{
		int jump = NavMesh.GetNavMeshLayerFromName("Jump");
		if (nav && jump >= 0)
		{
			nav.walkableMask ^= 1 << jump;
		}
	}

	/// <summary>
	/// Degrees from the body's forward to dir on the ground plane; positive is to the right.
	/// </summary>
	float SignedAngle(Vector3 dir)
	{
		dir.y = 0f;
		if (dir.sqrMagnitude < 0.0001f)
		{
			return 0f;
		}
		Vector3 forward = new Vector3(transform.forward.x, 0f, transform.forward.z);
		float angle = Vector3.Angle(forward, dir);
		return Vector3.Dot(Vector3.Cross(forward, dir), Vector3.up) < 0 ? -angle : angle;
	}
}
