/*
 * Deals melee hits from a weapon whose speed is estimated each frame from its change in position.
 * On trigger entry it ignores its own hierarchy and an active cooldown, and sends ShieldHit to
 * roots on the Boss layer. For Sharp weapons moving faster than neededSpeed, it slices enemies,
 * reports a lethal hit to the player or breaks items.
 */
using UnityEngine;

public class MeleeWeapon : MonoBehaviour {
	public Item.ItemType type = Item.ItemType.Sharp;
	public float speed = 0.0f;
	public Vector3 velocity = Vector3.zero;
	private Vector3 previous = Vector3.zero;
	public float neededSpeed = 2.0f;
	private float nextHit = 0;
	public GameObject EnableOnEnemyHit;
	public GameObject EnableOnAnythingElseHit;
	// Update is called once per frame
	void Update () 
	{
		// For a move of 0.1 units in a 0.02 second frame, speed is 5, which is above the default
		// neededSpeed of 2.
		velocity = (transform.position - previous) / Time.deltaTime;
		speed = velocity.magnitude;
		previous = transform.position;

	}
	void OnTriggerEnter(Collider other)
	{
		if(Time.time < nextHit)
			return;

		if(other.transform.root == transform.root) 
			return;

		if(other.transform.root.gameObject.layer == LayerMask.NameToLayer("Boss"))
		{
			other.transform.root.SendMessage("ShieldHit");

			Debug.Log("Enemy: " + transform.root + " hit Isaac");

			nextHit = Time.time + 0.2f;
			return;
		}

		switch(type)
		{
		case Item.ItemType.Sharp:
		{
			if(speed > neededSpeed)
			{
				Debug.Log("Hit Speed was:" + speed);
				// A blade held by an enemy only counts while that enemy is attacking, and a
				// counted hit freezes the enemy for 0.5 seconds and starts a 0.2 second cooldown.
				if(transform.root.GetComponent<EnemyScript>() && !transform.root.GetComponent<EnemyScript>().attacking)
					return;

				if(transform.root.GetComponent<EnemyScript>())
				{
					nextHit = Time.time + 0.2f;
					transform.root.GetComponent<EnemyScript>().Freeze(0.5f);
				}

				//Play a sound or something
				if(EnableOnEnemyHit && other.transform.root.GetComponent<EnemyScript>())
				{
					EnableOnEnemyHit.SetActive(true);
				}
				else if(EnableOnAnythingElseHit)
				{
					EnableOnAnythingElseHit.SetActive(true);
				}

				if(other.transform.root == Player.Get.transform.root)
				{
					Player.Get.LethalItemHit(this.transform);
				}
				else if(other.transform.root.GetComponent<EnemyScript>())
				{
					Achievements.Get.SetStat("ACH_MCKILL",1,other.transform.GetHashCode());
					EnemyScript enemy = other.transform.root.GetComponent<EnemyScript>();
					if(enemy) enemy.Slice(this.transform.position, true);
				}
				else if(other.transform.GetComponent<Item>())
				{
					Item item = other.transform.GetComponent<Item>();
					if(item) item.Break();
				}
			}
			break;
		}
		}
	}
}
