/*
 * Spawns a copy of obj at attachPoint's position and rotation whenever ShootMe runs.
 */
using UnityEngine;

public class CompMobile : MonoBehaviour
{
	public GameObject obj;
	public Transform attachPoint;

	public CompMobile()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void ShootMe()
	{
		Instantiate(this.obj, this.attachPoint.position, this.attachPoint.transform.rotation);
	}
}
