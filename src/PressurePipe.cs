/*
 * When shot, spawns a projectile at attachPoint: dildoAmmo once while dildoHelper is active,
 * otherwise obj.
 */
using UnityEngine;

public class PressurePipe : MonoBehaviour {
	
	public GameObject obj;
	public Transform attachPoint;
	public GameObject dildoHelper;
	public GameObject dildoAmmo;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Deactivating dildoHelper makes every later call spawn obj.
	/// </summary>
	void ShootMe(){
		
		if (dildoHelper.activeInHierarchy == true)
		{
			Instantiate(dildoAmmo, attachPoint.position, attachPoint.transform.rotation);
			dildoHelper.SetActive(false);
		}
		else
		{
		Instantiate(obj, attachPoint.position, attachPoint.transform.rotation);
		}
	}
}
