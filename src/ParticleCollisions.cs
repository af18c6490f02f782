/*
 * Turns particle collisions against this object into decals and hit sounds. A hit from a particle
 * system carrying a ParticleContainer may spawn a rotated, scaled quad with its decal material. It
 * may also spawn an instance of its decal object, at most once per 0.1-unit grid cell in X and Z.
 * Both are parented to one container, whose CombineChildren merges the quads once more than 50
 * pile up, or while the update timer is past 10 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Edelweiss.DecalSystem;

public class ParticleCollisions : MonoBehaviour
{
	private float nextTimer;
	public DecalsMesh m_DecalsMesh = null;
	public Transform decalsGen;

	private Vector3 lastHitPos = Vector3.zero;
	public List<GameObject> Container = new List<GameObject>();
	public List<Vector2> poslist = new List<Vector2>();
	public GameObject containerParent;
	public float combineTimer;
	private	ParticleSystem.CollisionEvent[] collisionEvents = new ParticleSystem.CollisionEvent[300];

	void Start()
	{
		containerParent = new GameObject("DecalContainer");
		containerParent.AddComponent<CombineChildren>();
	}

	void Combine()
	{
		if (containerParent.GetComponent<CombineChildren>())
			containerParent.GetComponent<CombineChildren>().Combine();
		Container.Clear();
	}

	void Update()
	{
		if (Container.Count > 0)
		{
			// The timer accumulates only while Container holds quads.
			combineTimer += Time.deltaTime;
			if (combineTimer > 10)
			{
				if (containerParent.GetComponent<CombineChildren>())
					containerParent.GetComponent<CombineChildren>().Combine();
                Container.Clear();
			}
		}
	}

	bool checkArray(Vector2 xz)
	{
		// Builds the same grid key that poslist stores: coordinates times ten, truncated toward
		// zero, so 1.23 and -4.56 become 12 and -45.
		Vector2 v = new Vector2((int)(xz.x * 10), (int)(xz.y * 10));
		if (poslist.Contains(v))
			return true;
		return false;
	}

	IEnumerator OnParticleCollision(GameObject other)
	{
		// Handles at most one hit every 0.2 seconds, and none during the first second of play.
		if (Time.time > nextTimer && Time.time > 1)
		{
		nextTimer = Time.time + 0.2f;
		ParticleSystem part = other.GetComponent<ParticleSystem>();
		int safeLength = part.safeCollisionEventSize;
		// Grows the buffer to the safe size so GetCollisionEvents can fill every event; only the
		// first event is used below.
		if (collisionEvents.Length < safeLength)
			collisionEvents = new ParticleSystem.CollisionEvent[safeLength];

				int numCollisionEvents = part.GetCollisionEvents(gameObject, collisionEvents);
			Vector3 pos = collisionEvents[0].intersection;
		if (other.GetComponent<ParticleContainer>().decalmaterial != null)
		{
			GameObject plane = GameObject.CreatePrimitive(PrimitiveType.Quad);
			plane.renderer.useLightProbes = true;
			Destroy(plane.collider);
			plane.renderer.castShadows = false;
			// Points the quad's front face, which looks along its -Z axis, along the surface
			// normal, then rolls it by a random angle of up to 180 degrees.
			plane.transform.rotation = Quaternion.FromToRotation(-Vector3.forward, collisionEvents[0].normal);
			plane.transform.Rotate(new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(0, 180)), Space.Self);
			plane.renderer.material = other.GetComponent<ParticleContainer>().decalmaterial;
			// For example, a hit moving straight down with a random value of 1 gives a scale of
			// (1, 1.2, 1), stretched along the direction of travel.
			plane.transform.localScale = new Vector3(Mathf.Abs(collisionEvents[0].velocity.normalized.x), Mathf.Abs(collisionEvents[0].velocity.normalized.y), Mathf.Abs(collisionEvents[0].velocity.normalized.z)) * 0.2f + (Vector3.one * UnityEngine.Random.Range(0.2f, 1.5f));
			plane.transform.position = pos;
			//Add to parent
			plane.transform.parent = containerParent.transform;
			Container.Add(plane);
		}
		if (other.GetComponent<ParticleContainer>() && other.GetComponent<ParticleContainer>().decalObject && !checkArray(Extend.xz(pos)))
		{
			poslist.Add(new Vector2((int)(pos.x * 10), (int)(pos.z * 10)));
			GameObject tmpDecal = (GameObject)Instantiate(other.GetComponent<ParticleContainer>().decalObject, pos, Quaternion.identity);
			tmpDecal.transform.parent = containerParent.transform;
			tmpDecal.transform.name = "Liquid" + Extend.xz(pos);
		}
		other.GetComponent<ParticleContainer>().PlaySound();
		if (Container.Count > 50)
		{
			if (containerParent.GetComponent<CombineChildren>())
				containerParent.GetComponent<CombineChildren>().Combine();
			Container.Clear();
		}
		yield return new WaitForSeconds(0.01f);
		}
	}

}
