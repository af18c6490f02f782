/*
 * Detaches the object from its parent in Awake and again in Start.
 */
using UnityEngine;

public class NoRoot : MonoBehaviour
{
	private void Awake()
	{
		base.transform.parent = null;
	}
	private void Start()
	{
		base.transform.parent = null;
	}
}
