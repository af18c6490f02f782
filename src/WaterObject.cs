using UnityEngine;

public class WaterObject : MonoBehaviour 
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        // Applies a new random torque every frame, so the object keeps tumbling.
        rigidbody.AddRelativeTorque( Random.insideUnitSphere * 10f );
	}

    void OnCollisionEnter( Collision col )
    {
        if (col.relativeVelocity.magnitude > 5)
        {
            // A hard impact, relative speed above 5, makes a copy of this object, and the copy can
            // spawn more copies.
            Transform copy = (Transform)Instantiate(this.transform, this.transform.position, this.transform.rotation);
            Physics.IgnoreCollision(copy.collider, collider);
        }
    }
}
