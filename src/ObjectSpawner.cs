/*
 * Drops a copy of obj at this position every interval seconds, or at once when spawn is set. Each
 * copy gets a random spin and a Destroy component.
 */
using System;
using UnityEngine;

public class ObjectSpawner : MonoBehaviour
{
	public bool spawn;
	public Transform obj;
	public float interval = 5f;
	private float nextDrop;
	private void Start()
	{
	}
	private void Update()
	{
		if (this.spawn || Time.time > this.nextDrop)
		{
			this.Spawn();
		}
	}
	private void Spawn()
	{
		Transform spawned = UnityEngine.Object.Instantiate(this.obj, base.transform.position, Quaternion.identity) as Transform;
		spawned.rigidbody.angularVelocity = UnityEngine.Random.onUnitSphere * 10f;
		spawned.gameObject.AddComponent<Destroy>();
		this.spawn = false;
		this.nextDrop = Time.time + this.interval;
	}
}
