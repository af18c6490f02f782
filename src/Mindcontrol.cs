/*
 * Lets the player steer a character that carries EnemyScript. Update feeds smoothed strafe, raw
 * forward input and a turn toward the main camera's aim point to the Animator. It releases control
 * once the enemy's state is no longer Mindcontrol. OnAnimatorMove then moves and turns the
 * CharacterController from those parameters, and collisions open doors or push rigidbodies.
 */
using UnityEngine;

public class Mindcontrol : MonoBehaviour 
{
	private Animator animator;
	private CharacterController controller;
	private EnemyScript enem;

	float h = 0.0f;
	float v = 0.0f;
	private float targetTurn;

	// Use this for initialization
	void Start () 
	{
		animator = GetComponent<Animator>();
		controller = GetComponent<CharacterController>();
		enem = GetComponent<EnemyScript>();

		animator.SetLayerWeight(1,0);
	
	}
	
	void Update () 
	{
		h = Mathf.LerpAngle(h,Input.GetAxis("Horizontal"),Time.deltaTime*10);
		v = Input.GetAxis("Vertical");
		animator.SetFloat("Speed", v);
		animator.SetFloat("Strafe", h);

		Vector3 target = Camera.main.transform.position + Camera.main.transform.forward*10;
		targetTurn = Mathf.Lerp(targetTurn, TurnAngle(target), 0.1f);
		animator.SetFloat("Direction", targetTurn);

		// Control ends once the enemy leaves the Mindcontrol state.
		if(enem.state != EnemyScript.State.Mindcontrol)
			enem.MindControl(false);
	}

	float TurnAngle(Vector3 targetPos)
	{
		// The cross product is the character's right vector, so a target on the right gives a
		// positive angle. A target straight to the right gives +90, and one straight behind gives
		// a zero dot product and so -180.
		Vector3 cross = Vector3.Cross(transform.up, transform.forward);
		
		Vector3 diffVector = (new Vector3(targetPos.x,0,targetPos.z) - new Vector3(transform.position.x, 0, transform.position.z));
		float angleX = Vector3.Angle(diffVector, transform.forward);
		float direction = Vector3.Dot(diffVector, cross) > 0 ? 1.0f : -1.0f;
		return direction*angleX;
	}

	void OnAnimatorMove ()
	{
		if(animator == null || enem.attacking)
			return;

		Vector3 movement = new Vector3(animator.GetFloat("Strafe"), 0, animator.GetFloat("Speed"));
		movement = transform.TransformDirection(movement);
		movement *= 2; 
		// The downward term is multiplied by deltaTime twice, which comes to about -0.0056 units
		// per frame at 60 fps.
		movement.y = -20*Time.deltaTime;
		controller.Move(movement * Time.deltaTime);

		transform.Rotate(Vector3.up, (animator.GetFloat("Direction") * Time.deltaTime * 100));
	}

	public void Swing()
	{

	}

	void OnControllerColliderHit (ControllerColliderHit hit)
	{
		Rigidbody body = hit.collider.attachedRigidbody;

		if(body == null || body.isKinematic) return;

		Item item = hit.collider.transform.GetComponent<Item>();
		if(item && item.type == Item.ItemType.Door)
		{
			EnemyScript enemyScript = gameObject.GetComponent<EnemyScript>();
			if (item.CheckType(Item.PropertyType.Locked) && enemyScript != null && enemyScript.Inventory.Count>0)
			{
				ItemProperty ip = item.GetType(Item.PropertyType.Locked);
				if (ip != null)
				{
					foreach(Item itm in enemyScript.Inventory)
					{
						if(itm.transform == ip.transform)
						{
							// ChooseAction only runs when the lock's key item is in the enemy's
							// inventory; Open is called either way.
							MainGame.Get.ChooseAction(ip, item, transform);
							break;
						}
					}
				}
			}

			item.Open(transform);
		}
		else
		{
			// Apply the hit item moving velocity
			Vector3 pushDir = new Vector3(hit.moveDirection.x,0,hit.moveDirection.z);
			body.velocity = pushDir;
		}
	}
}
