using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An enemy's save record. Every enemy registers it in SaveManager.Enemies; a save stores it with
/// StoreData and a load finds it again by ID and hands it back to LoadData. The dead keep theirs
/// after EnemyScript is gone, so their bodies are saved too.
/// </summary>
public class EnemyData : MonoBehaviour
{
	public int ID;
	public EData data = new EData();

	void Awake()
	{
		// The ID comes from the position the enemy starts at, the same way items get theirs, so the
		// same enemy of a freshly loaded level gets the same ID again. Example: an enemy starting at
		// (0, 0, 0) gets 500 * 500 * 500 = 125000000.
		Vector3 pos = transform.position + Vector3.one * 500f;
		ID = SaveID.PositionID(pos);
	}

	void Start()
	{
		// Enemies standing on the same spot are told apart by stepping the ID up until it is free.
		if (MainGame.Get && MainGame.Get.saves && MainGame.Get.saves.Enemies != null)
		{
			while (MainGame.Get.saves.Enemies.Exists(o => o && o != this && o.ID == ID))
			{
				ID++;
			}
		}
		data.ID = ID;
	}

	/// <summary>
	/// Copies the enemy's state into data and returns it. An enemy whose EnemyScript is gone is
	/// dead; for a limp body the pose of every bone is stored as well.
	/// </summary>
	public EData StoreData()
	{
		EnemyScript es = GetComponent<EnemyScript>();
		data.ID = ID;
		data.x = transform.position.x;
		data.y = transform.position.y;
		data.z = transform.position.z;
		data.qx = transform.rotation.x;
		data.qy = transform.rotation.y;
		data.qz = transform.rotation.z;
		data.qw = transform.rotation.w;

		data.InvItems = new List<EData.InvItem>();
		data.WPContainer = "NULL";
		if (es)
		{
			data.State = es.state;
			data.suspicion = es.suspicionvalue;
			data.panic = es.panicvalue;
			data.CurWP = es.curWaypInt;
			// The loop being walked now is stored, which may be one that ChangeLoop switched to.
			WaypointContainer loop = MainGame.Get.saves.WPConts.Find(o => o && o.Waypoints == es.Patrolling);
			if (loop)
			{
				data.WPContainer = loop.name;
			}
			else if (es.waypointContainer)
			{
				data.WPContainer = es.waypointContainer.name;
			}
			foreach (Item it in es.Inventory)
			{
				if (it)
				{
					data.InvItems.Add(new EData.InvItem(it.name, it.GetID));
				}
			}
		}
		else
		{
			data.State = EnemyScript.State.Dead;
		}

		Ragdoll ragdoll = GetComponent<Ragdoll>();
		if (data.State == EnemyScript.State.Dead || (ragdoll && ragdoll.ragdolled))
		{
			List<EData.RigidData> parts = new List<EData.RigidData>();
			foreach (Rigidbody r in GetComponentsInChildren<Rigidbody>())
			{
				if (r.transform == transform || r.GetComponent<Item>() && !r.GetComponent<RagdollObject>())
				{
					continue;
				}
				EData.RigidData part = new EData.RigidData();
				part.Name = r.name;
				part.stuckTo = r.GetComponent<RigidStuckTo>() != null;
				part.kine = r.isKinematic;
				part.sleeping = r.IsSleeping();
				part.x = r.transform.position.x;
				part.y = r.transform.position.y;
				part.z = r.transform.position.z;
				part.qx = r.transform.rotation.x;
				part.qy = r.transform.rotation.y;
				part.qz = r.transform.rotation.z;
				part.qw = r.transform.rotation.w;
				parts.Add(part);
			}
			data.RigidParts = parts.ToArray();
		}
		else
		{
			data.RigidParts = null;
		}
		return data;
	}

	/// <summary>
	/// Puts a stored state back on this enemy: place, loop and waypoint, suspicion and panic, what it
	/// carries and the look of its body. A stored death lays the body down as it was, without the
	/// reactions of a fresh kill.
	/// </summary>
	public void LoadData(EData d)
	{
		data = d;
		data.ID = ID;
		EnemyScript es = GetComponent<EnemyScript>();

		NavMeshAgent agent = GetComponent<NavMeshAgent>();
		bool agentOn = agent && agent.enabled;
		if (agentOn)
		{
			agent.enabled = false;
		}
		transform.position = new Vector3(d.x, d.y, d.z);
		transform.rotation = new Quaternion(d.qx, d.qy, d.qz, d.qw);
		if (agentOn)
		{
			agent.enabled = true;
		}

		if (d.State == EnemyScript.State.Dead)
		{
			if (es)
			{
				LayDead(es);
			}
			LoadParts(d);
			return;
		}
		if (!es)
		{
			return;
		}

		es.suspicionvalue = d.suspicion;
		es.panicvalue = d.panic;

		WaypointContainer loop = MainGame.Get.saves.WPConts.Find(o => o && o.name == d.WPContainer);
		if (loop && loop.Waypoints.Count > 0)
		{
			es.Patrolling = loop.Waypoints;
			es.curWaypInt = Mathf.Clamp(d.CurWP, 0, loop.Waypoints.Count - 1);
			es.currentWaypoint = es.Patrolling[es.curWaypInt];
		}

		// A madness run is kept, and with it the madness loop and the way out over jump links.
		// Anything else that was going on when saving was mid-action, and the enemy picks up its
		// loop again instead.
		if (d.State == EnemyScript.State.Insane)
		{
			es.state = EnemyScript.State.Insane;
			if (es.nav)
			{
				es.nav.ToggleJump();
			}
		}
		else
		{
			es.state = EnemyScript.State.Normal;
		}
		if (es.nav)
		{
			es.nav.Continue();
			if (es.currentWaypoint)
			{
				es.nav.SetDestination(es.currentWaypoint.transform);
			}
		}

		es.Inventory.Clear();
		if (d.InvItems != null)
		{
			foreach (EData.InvItem inv in d.InvItems)
			{
				Item it = MainGame.Get.saves.Items.Find(o => o && o.GetID == inv.ID && o.name == inv.goname);
				if (it && !es.Inventory.Contains(it))
				{
					es.Inventory.Add(it);
					it.gameObject.SetActive(false);
				}
			}
		}

		if (d.mat == EnemyScript.MaterialType.BLOODIED && GetComponent<SkinnedMeshRenderer>())
		{
			es.BloodyBody(GetComponent<SkinnedMeshRenderer>());
		}
	}

	/// <summary>
	/// What a death leaves of an enemy, without the kill itself: no murder, witnesses, mission or
	/// log, since those were saved with their own records.
	/// </summary>
	void LayDead(EnemyScript es)
	{
		es.EndAllRoutines();
		es.EmptyHands();
		if (es.ragdoll)
		{
			es.ragdoll.EnableRagdoll();
		}
		if (es.heatVisionMesh && (data.mat == EnemyScript.MaterialType.BURNED || data.mat == EnemyScript.MaterialType.ELECTRIFIED || data.mat == EnemyScript.MaterialType.ACID))
		{
			es.BurnedBody(data.mat);
		}
		else if (data.mat == EnemyScript.MaterialType.BLOODIED && GetComponent<SkinnedMeshRenderer>())
		{
			es.BloodyBody(GetComponent<SkinnedMeshRenderer>());
		}
		es.state = EnemyScript.State.Dead;

		foreach (Rigidbody rig in GetComponentsInChildren<Rigidbody>())
		{
			if (rig.gameObject.layer == LayerMask.NameToLayer("Enemy"))
			{
				rig.gameObject.layer = LayerMask.NameToLayer("Ragdoll");
			}
		}
		foreach (Collider col in GetComponents<Collider>())
		{
			Destroy(col);
		}
		if (es.hips && es.hips.GetComponent<DrawFieldOfView>())
		{
			Destroy(es.hips.GetComponent<DrawFieldOfView>());
		}
		if (es.minimapMark)
		{
			Destroy(es.minimapMark.gameObject);
		}
		if (es.nav)
		{
			if (es.nav.nav)
			{
				es.nav.nav.enabled = false;
			}
			Destroy(es.nav);
		}
		if (GetComponent<CharacterController>())
		{
			Destroy(GetComponent<CharacterController>());
		}
		if (rigidbody)
		{
			rigidbody.isKinematic = true;
		}
		if (es.PlayerObstacle)
		{
			es.PlayerObstacle.SetActive(false);
		}
		// The body can still be found by the living.
		if (es.head && MainGame.Get.DeathDetector)
		{
			Transform det = Instantiate(MainGame.Get.DeathDetector, es.head.position, Quaternion.identity) as Transform;
			det.parent = es.head;
		}
		if (es.hips)
		{
			es.DraggableBody(es.hips);
		}
		if (es.enableOnDeath)
		{
			es.enableOnDeath.SetActive(true);
		}
		Destroy(es);
	}

	void LoadParts(EData d)
	{
		if (d.RigidParts == null)
		{
			return;
		}
		Rigidbody[] rigids = GetComponentsInChildren<Rigidbody>(true);
		foreach (EData.RigidData part in d.RigidParts)
		{
			foreach (Rigidbody r in rigids)
			{
				if (r.name != part.Name || r.transform == transform)
				{
					continue;
				}
				r.transform.position = new Vector3(part.x, part.y, part.z);
				r.transform.rotation = new Quaternion(part.qx, part.qy, part.qz, part.qw);
				r.isKinematic = part.kine;
				if (part.sleeping)
				{
					r.Sleep();
				}
				break;
			}
		}
	}
}
