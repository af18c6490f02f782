/*
 * At start, detaches itself and enables physics, and it destroys itself once the player's clothes
 * are no longer MENTAL.
 */
using UnityEngine;

public class Strap : MonoBehaviour {

	// Use this for initialization
	void Start () {
        rigidbody.isKinematic = false;
        transform.parent = null;
	}	

    void Update()
    {
        if(Player.Get.clothes != Player.CLOTHES.MENTAL)
        {            
            Destroy(gameObject);
        }
    }
	
}
