using UnityEngine;

/// <summary>
/// A flame (MainGame.FireSpawn). A dangerous fire warns the enemies around it once a second and,
/// unless another registered fire already covers the spot, carves its area out of the navmesh so
/// paths go round it. A murderous fire sets on fire whatever it touches: people, flammable items
/// and flammable liquids. Its light counts against the burning lights that MainGame keeps apart.
/// </summary>
public class Fire : MonoBehaviour
{
	public bool IsDangerous = true;
	public bool IsMurderous = true;
	/// <summary>
	/// Set when whoever lit the fire has already dealt with its light.
	/// </summary>
	[HideInInspector]
	public bool lightChecked;
	/// <summary>
	/// The transform this fire's light is registered under in MainGame's burning lights.
	/// </summary>
	[HideInInspector]
	public Transform listReference;

	private float nextCheck;
	private NavMeshObstacle carver;
	// Warnings reach enemies this far away; the flames themselves reach half a unit.
	private float dangerRange = 5f;
	private float burnRange = 0.5f;

	void Start()
	{
		if (!lightChecked)
		{
			lightChecked = true;
			Light lit = GetComponentInChildren<Light>();
			if (lit != null)
			{
				// As with a burning item, only one fire light is kept within 3.5 units.
				if (MainGame.Get.AddBurnLight(transform, 3.5f))
				{
					listReference = transform;
				}
				else
				{
					Destroy(lit);
				}
			}
		}
	}

	void Update()
	{
		if (!MainGame.Get || Time.time < nextCheck)
		{
			return;
		}
		nextCheck = Time.time + 1f;

		if (IsDangerous)
		{
			SetCarving(MainGame.Get.CheckCarver(this));
			MainGame.Get.DangerCheck(transform, dangerRange);
		}
		else
		{
			SetCarving(false);
		}

		if (IsMurderous)
		{
			Burn();
		}
	}

	void Burn()
	{
		Vector3 center = collider ? collider.bounds.center : transform.position;
		float range = collider ? Mathf.Max(burnRange, collider.bounds.extents.magnitude) : burnRange;
		foreach (Collider col in Physics.OverlapSphere(center, range))
		{
			if (!col || col.transform.IsChildOf(transform))
			{
				continue;
			}
			EnemyScript enemy = col.transform.root.GetComponent<EnemyScript>();
			Item item = col.GetComponent<Item>();
			Liquid liquid = col.GetComponent<Liquid>();
			if (enemy)
			{
				enemy.Fire(transform);
			}
			else if (item && item.CheckType(Item.PropertyType.Flammable))
			{
				item.Fire(transform);
			}
			else if (liquid && liquid.liquidType == LiquidType.FLAMMABLE)
			{
				col.SendMessage("Fire", transform, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void SetCarving(bool on)
	{
		if (on && !carver)
		{
			carver = GetComponent<NavMeshObstacle>();
			if (!carver)
			{
				carver = gameObject.AddComponent<NavMeshObstacle>();
				carver.radius = 1f;
				carver.height = 2f;
				carver.carvingMoveThreshold = 0.5f;
			}
		}
		if (carver)
		{
			carver.carving = on;
			carver.enabled = on;
		}
	}

	/// <summary>
	/// The spray of an extinguisher puts the fire out.
	/// </summary>
	void OnParticleCollision(GameObject other)
	{
		Item ext = other.GetComponentInParent<Item>();
		if (ext && ext.CheckType(Item.PropertyType.Extinguisher))
		{
			Destroy(gameObject);
		}
	}

	void OnDisable()
	{
		if (MainGame.Get)
		{
			if (listReference)
			{
				MainGame.Get.RemoveBurnLight(listReference);
			}
			MainGame.Get.DangerCarvers.Remove(this);
		}
	}
}
