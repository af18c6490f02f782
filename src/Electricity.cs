using UnityEngine;

/// <summary>
/// Current in a water puddle (MainGame.ElectricitySpawn). Once a second it shocks what lies in
/// reach, as an electrified item does: enemies are electrocuted, water carries the current on,
/// flammable liquids and items catch fire, and conductive items become electrified.
/// </summary>
public class Electricity : MonoBehaviour
{
	private float nextShock;

	void Update()
	{
		if (!MainGame.Get || Time.time < nextShock)
		{
			return;
		}
		nextShock = Time.time + 1f;

		// The reach is the puddle it sits in, plus a quarter unit so touching puddles are reached.
		Collider area = transform.parent && transform.parent.collider ? transform.parent.collider : collider;
		Vector3 center = area ? area.bounds.center : transform.position;
		float range = (area ? area.bounds.extents.magnitude : 0.5f) + 0.25f;

		LayerMask layers = (1 << LayerMask.NameToLayer("EnemyBase") | 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Enemy"));
		foreach (Collider t in Physics.OverlapSphere(center, range, layers))
		{
			if (!t || t.transform == transform.parent)
			{
				continue;
			}
			Liquid liquid = t.GetComponent<Liquid>();
			Item item = t.GetComponent<Item>();
			if (t.transform.root.GetComponent<EnemyScript>())
			{
				t.gameObject.SendMessageUpwards("Electrified", transform, SendMessageOptions.DontRequireReceiver);
			}
			else if (liquid && liquid.liquidType == LiquidType.FLAMMABLE)
			{
				t.gameObject.SendMessage("Fire", MainGame.Get.FireSpawn, SendMessageOptions.DontRequireReceiver);
			}
			else if (liquid && liquid.liquidType == LiquidType.WATER)
			{
				t.gameObject.SendMessage("Electrified", transform, SendMessageOptions.DontRequireReceiver);
			}
			else if (item)
			{
				if (item.CheckType(Item.PropertyType.Flammable))
				{
					t.SendMessage("Fire", t.transform, SendMessageOptions.DontRequireReceiver);
				}
				else if (item.CheckType(Item.PropertyType.Conductive))
				{
					t.SendMessage("Electrified", transform, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
