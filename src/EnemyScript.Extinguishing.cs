/*
 * Plays enemy footstep sounds and runs the enemy's fire-extinguishing routine. Step raycasts down
 * to the floor mesh, works out which submesh the hit triangle belongs to, and plays that
 * material's step sound. FindExtinguisher takes the nearest reachable extinguisher out of the
 * shared MainGame.Get.Extinguishers pool. The ExtinguishFire coroutine grabs it, walks to
 * fireDanger and sprays, repeating while fire remains. QuitExtinguishing drops the extinguisher
 * and puts it back in the pool, and every exit path of the coroutine goes through it or re-adds
 * the extinguisher itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class EnemyScript : MonoBehaviour
{
	public enum State
	{
		Mindcontrol,
		Normal,
		Distracted,
		Hostile,
		Investigate,
		Dead,
		Sitting,
		Escape,
		Panic,
		Incapacitated,
		Talking,
		Aggressive,
		Using,
		Insane,
		Tutorial
	}

	public enum BillboardEnum
	{
		None,
		Hostile,
		Confused,
		Madness
    }

    public enum MaterialType
    {
        NONE,
        BURNED,
        BLOODIED,
        ELECTRIFIED,
        ACID
    }

	public void Step()
	{
		if (!MainGame.Get || !Player.Get)
			return;
		// Sounds more than 5 units from the player are skipped, the same range as the source's
		// maxDistance.
		if (distToPlayer > 5.0f)
			return;

		// The AudioSource is created on the first audible step and reused after that.
		if (!stepSource)
		{
			stepSource = gameObject.AddComponent<AudioSource>();
			stepSource.Stop();
			stepSource.maxDistance = 5.0f;
			stepSource.rolloffMode = AudioRolloffMode.Linear;
		}
		stepSource.volume = 0.4f;

		var hits = Physics.RaycastAll(new Ray(transform.position + transform.up, -transform.up * 2), Player.Get.FloorLayer);
		if (hits.Length > 0)
		{
			RaycastHit? target = null;
			// Keeps the highest hit point among mesh colliders that have a mesh, because
			// triangleIndex can only be mapped to a material on a MeshCollider.
			foreach (var hit in hits)
			{
				var mc = hit.collider as MeshCollider;
				
				if (mc == null || mc.sharedMesh == null)
					continue;
				
				if(target.HasValue)
				{
					if(hit.point.y > target.Value.point.y)
						target = hit;
					
					continue;
				}
				
                target = hit;
			}
            if (target.HasValue)
            {
				var mc = target.Value.collider as MeshCollider;
                var mesh = mc.sharedMesh;
                int submeshStart = 0;
                for (int i = 0; i < mesh.subMeshCount; i++)
                {
                    // triangleIndex * 3 is the hit triangle's position in the submeshes' triangle
                    // index lists laid end to end. For example, if submesh 0 has 30 indices and
                    // triangleIndex is 12, hitIndex is 36. That is past submesh 0, so submeshStart
                    // becomes 30 and the hit falls in submesh 1, which picks sharedMaterials[1].
                    int hitIndex = target.Value.triangleIndex * 3;
                    if (submeshStart <= hitIndex && hitIndex < submeshStart + mesh.GetTriangles(i).Length)
                    {
                        stepSource.clip = Audio.Get.getStepSound(target.Value.collider.renderer.sharedMaterials[i]);
                        stepSource.volume = MainGame.Get.SelectedProfile.options.a_sfxvolume;
                        stepSource.Play();
                        break;
                    }
                    submeshStart += mesh.GetTriangles(i).Length;
                }
            }
		}
	}

	GameObject FindExtinguisher(EnemyScript e)
	{
        Debug.Log(string.Format("[{0}] Oh no, its a fire! Got to find an extinguisher!", gameObject.name));
		Debug.Log("State:" + state.ToString());

		GameObject nearest = null;
		// Starting at 1000 means extinguishers 1000 or more horizontal units away are never
		// chosen.
		float distance = 1000;
		NavMeshPath path = new NavMeshPath();
		foreach (GameObject GO in MainGame.Get.Extinguishers)
		{
			if (!GO)
			{
				Debug.Log("NULL EXT WTF!!");
				continue;
			}

			// If attached to an enemy we can't use it, BAD.
			if (GO.transform && GO.transform.parent)
				if (GO.transform.parent.root.gameObject.GetComponent<EnemyScript>())
				{
					continue;
				}

			// Get the distance
			float dist = Vector2.Distance(Extend.xz(transform.position), Extend.xz(GO.transform.position));

			NavMeshHit hit;
			// Snaps the extinguisher to the nearest navmesh point within 150 units, for all areas
			// (-1), so that a path can be calculated to it.
			if (NavMesh.SamplePosition(GO.transform.position, out hit, 150.0f, -1))
			{
				if (NavMesh.CalculatePath(transform.position, hit.position, -1, path))
				{
					Debug.Log(string.Format("[{0}] Ext - {1}", myname, path.status.ToString()));
					
					if (dist < distance && path.status == NavMeshPathStatus.PathComplete)
					{
						distance = dist;
						nearest = GO;
					}
				}
			}
			else
			{
				Debug.Log(string.Format("[{0}] No path.", myname));
			}
		}
		if (nearest)
		{
			Debug.Log(string.Format("[{0}] Found extinguisher, we're saved!! at [{1}]", gameObject.name, nearest.transform.position));
			// Taking the chosen one out of the pool stops later searches from picking it until it
			// is added back.
			MainGame.Get.Extinguishers.Remove(nearest);
		}
		else
		{
            Debug.Log(string.Format("[{0}] Oh no! I can't find a way to the extinguisher.. I'm going to die!", gameObject.name));
		}
		
		return nearest;
	}

	/// <summary>
	/// Only acts when the enemy is not dead and has an animator. It then clears the reach flag and
	/// stops the run.
	/// </summary>
	void ResetReachExt()
	{
		if (state == State.Dead)
			return;
		if (animatr)
		{
			cntRchExting = false;
			StopRun();
		}
	}

	IEnumerator ExtinguishFire(GameObject extinguisher)
	{
		Run();
		grabbing = true;
		Debug.Log("Started fire extinguishing");
		Transform ext = extinguisher.transform;

		// GoAndGrab runs as its own coroutine. This routine then polls grabbing, plus the burning,
		// electrified and dead checks, to know when it has finished.
		StartCoroutine(GoAndGrab(extinguisher.GetComponent<Item>(), false, Vector3.right, Vector3.forward));

		// Interrupted??
		if (state == State.Dead || !animatr || state == State.Mindcontrol || burning || electrified)
		{
			QuitExtinguishing(ext);
			yield break;
		}

		yield return new WaitForSeconds(0.2f);
		if (state == State.Dead || !animatr)
		{
			QuitExtinguishing(ext);
			yield break;
		}

		while (grabbing && !burning && !electrified && state != State.Dead)
		{
			yield return new WaitForSeconds(0.1f);
		}

		// Interrupted??
		if (state == State.Dead || !animatr || state == State.Mindcontrol || burning || electrified)
		{
			if (ext.parent == grabber.transform) grabber.RemoveReference();
			QuitExtinguishing(ext);
			yield break;
		}
		// An empty grabber means the grab did not succeed. The extinguisher goes back into the
		// pool, and the enemy faces the fire and returns to Normal.
		if (grabber.transform.childCount == 0 && fireDanger)
		{
			SetState(State.Normal);
			nav.TurnTowards(fireDanger.position - transform.position);
			exting = false;
			MainGame.Get.Extinguishers.Add(ext.gameObject);
			StopRun();
			yield break;
		}
		// Moves the extinguisher from the grabber to the right hand. The loops below test
		// ext.parent == rightHand, so anything that detaches it ends the routine.
		grabber.RemoveReference();
		ext.parent = rightHand;

		// The loop keeps running while the enemy is still moving or the timer has not run out. It
		// gets 10 seconds at first and 5 seconds after each spray, so it ends a few seconds after
		// fireDanger is gone.
		float eTimer = Time.time + 10.0f;
		bool movingTo = true;
		while ((movingTo || eTimer > Time.time) && state != State.Dead && animatr && state != State.Mindcontrol && !burning && !electrified && ext.parent == rightHand)
		{
			if (fireDanger)
			{
				Run();

				nav.Continue();
				SetState(State.Distracted);
				nav.SetDestination(fireDanger.position);

				movingTo = true;
				while (movingTo && fireDanger && state != State.Mindcontrol && state != State.Dead && !burning && !electrified && ext.parent == rightHand)
				{
					if (state == State.Dead || !animatr || burning || electrified)
					{
						QuitExtinguishing(ext);
						yield break;
					}

					// If we are close, don't keep running.
					if (Vector2.Distance(transform.position.xz(), fireDanger.position.xz()) < 3.0f)
					{
						StopRun();
					}
					else
					{
						Run();
					}

					if (!nav.AgentDone())
					{
						// While the agent is still travelling, the destination is kept 1.3 units
						// from the fire on the enemy's side, so the enemy stops short of the
						// flames.
						nav.SetDestination(fireDanger.position + (transform.position - fireDanger.position).normalized * 1.3f);
					}
					else if (nav.TurnTowards((fireDanger.position - nav.nav.pathEndPosition).normalized))
					{
						movingTo = false;
						nav.Stop();
						StopRun();
					}
					yield return null;
				}

				// Stop the movement
				if (fireDanger && !isSlipping)
				{
					if (state == State.Dead || !animatr || state == State.Mindcontrol || burning || electrified)
					{
						QuitExtinguishing(ext);
						yield break;
					}
					// Activate the extinguisher
					animatr.CrossFade("Extinguish", 0.2f);
					for (int i = 0; i < ext.childCount; i++)
					{
						ext.GetChild(i).gameObject.SetActive(true);
					}

					// Wait to stop the spraying
					yield return new WaitForSeconds(animatr.GetCurrentAnimationClipState(0).Length + 0.2f);
					// Check if we stopped for another reason
					if (state == State.Dead || !animatr || state == State.Mindcontrol || burning || electrified)
					{
						QuitExtinguishing(ext);
						yield break;
					}
					nav.Stop();

					// Idle and empty extinguisher
					animatr.CrossFade("Idle", 0.2f);
					yield return new WaitForSeconds(1.1f);
					if (state == State.Dead || !animatr || state == State.Mindcontrol || burning || electrified)
					{
						QuitExtinguishing(ext);
						yield break;
					}

					// Clear the particle systems for that extra immersion
					ParticleSystem[] ps = ext.GetComponentsInChildren<ParticleSystem>();
					foreach (ParticleSystem psys in ps)
					{
						psys.Clear();
					}

					// Deactivating the children turns the spray effects off until the next spray.
					for (int i = 0; i < ext.childCount; i++)
					{
						ext.GetChild(i).gameObject.SetActive(false);
					}
				}
				eTimer = Time.time + 5.0f;
			}
			movingTo = false;
			StopRun();
			yield return new WaitForSeconds(0.25f);
		}

		if (state == State.Dead || !animatr || state == State.Mindcontrol || burning || electrified)
		{
			QuitExtinguishing(ext);
			yield break;
		}

		Debug.Log(string.Format("[{0}] Fire - Phew, that was close.", gameObject.name));
		SetState(State.Normal);
		nav.Continue();
		// Returns to the current waypoint if there is one, otherwise to the start position. Only
		// then is the extinguisher dropped.
		if (currentWaypoint)
			nav.SetDestination(currentWaypoint.transform);
		else
			nav.SetDestination(startPos);
		QuitExtinguishing(ext);
		yield return null;
	}

	/// <summary>
	/// With a null ext this only clears exting and stops the run. Otherwise it unparents the
	/// extinguisher, re-enables its colliders, makes its rigidbody dynamic again, clears its
	/// effects and puts it back in the pool.
	/// </summary>
	void QuitExtinguishing(Transform ext = null)
	{
		if (ext)
		{
			Debug.Log("Returned Extinguisher.");
			ext.parent = null;
			var cols = ext.GetComponents<Collider>();
			foreach (var col in cols)
			{
				col.enabled = true;
			}
			ext.rigidbody.constraints = RigidbodyConstraints.None;
			ext.rigidbody.isKinematic = false;
			ext.rigidbody.WakeUp();

			// Clear any particle systems
			ParticleSystem[] ps = ext.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem psys in ps)
			{
				psys.Clear();
			}
			for (int i = 0; i < ext.childCount; i++)
			{
				ext.GetChild(i).gameObject.SetActive(false);
			}

			MainGame.Get.Extinguishers.Add(ext.gameObject);
		}
		exting = false;
		StopRun();
	}

	void OnDestroy()
	{
		voicepack = null;
		conversations = null;
		missionComplete = null;
		MeshFilter m = gameObject.GetComponent<MeshFilter>();
		if (m)
		{
			// Setting sharedMesh to null detaches the mesh from the filter without destroying the
			// mesh asset.
			m.sharedMesh = null;
		}
	}
}
