using UnityEngine;

/// <summary>
/// A puddle of poured liquid. Flammable liquid catches fire from "Fire", water carries current from
/// "Electrified", and the slippery kind makes enemies who walk through it slip.
/// </summary>
public class Liquid : MonoBehaviour
{
	public LiquidType liquidType;

	private bool burning;
	private bool electrified;
	private float nextCheck;

	Vector3 Center
	{
		get { return collider ? collider.bounds.center : transform.position; }
	}

	/// <summary>
	/// Lights a flammable puddle once; the fire then spreads itself to the puddles it reaches.
	/// </summary>
	void Fire(Transform source)
	{
		if (liquidType != LiquidType.FLAMMABLE || burning || !MainGame.Get || !MainGame.Get.FireSpawn)
		{
			return;
		}
		burning = true;
		Transform fire = Instantiate(MainGame.Get.FireSpawn, Center, Quaternion.identity) as Transform;
		fire.parent = transform;
	}

	/// <summary>
	/// Puts current into a water puddle once; the current then reaches what lies in and next to it.
	/// </summary>
	void Electrified(Transform source)
	{
		if (liquidType != LiquidType.WATER || electrified || !MainGame.Get || !MainGame.Get.ElectricitySpawn)
		{
			return;
		}
		electrified = true;
		Transform current = Instantiate(MainGame.Get.ElectricitySpawn, Center, Quaternion.identity) as Transform;
		current.parent = transform;
	}

	void Update()
	{
		// Only the slippery kind acts by itself.
		if (liquidType != LiquidType.SLIPPERY)
		{
			return;
		}
		if (Time.time < nextCheck)
		{
			return;
		}
		nextCheck = Time.time + 0.25f;
		float range = collider ? Mathf.Max(0.25f, collider.bounds.extents.magnitude) : 0.5f;
		foreach (Collider col in Physics.OverlapSphere(Center, range, 1 << LayerMask.NameToLayer("EnemyBase")))
		{
			EnemyScript enemy = col.transform.root.GetComponent<EnemyScript>();
			if (enemy)
			{
				// The enemy only slips when moving fast enough; see EnemyScript.Slip.
				enemy.SendMessage("Slip", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
