/*
 * Acts as an enemy's hand slot: after Setup it follows the enemy's right hand and carries at most
 * one object as its child. PickUp parents the object, makes it kinematic and slides it into the
 * hand while animator layer 1 blends in. Drop returns the child to physics. The overload that
 * takes a pose slides the child there instead. If the hand or animator is lost while something is
 * held, Update drops it.
 */
using UnityEngine;
using System.Collections;

public class PickerUpper : MonoBehaviour {
	public Transform obj;
	EnemyScript enem;
	bool pickedUp;
    float weight;
    public bool animate;

	// Use this for initialization
	public void Setup (EnemyScript enemy) {
		// Detached from its parent, so only the hand-following code in Update sets its world pose.
		transform.parent = null;
		obj = enemy.rightHand;
		enem = enemy;

	}
	
	// Update is called once per frame
	void Update () {
		
		if (obj && enem != null && enem.animatr) 
		{
			// Offset 0.1 units against the hand's right axis and 0.05 units along its up axis.
			transform.position = obj.transform.position - obj.transform.right * 0.1f + obj.transform.up * 0.05f;
			transform.rotation = obj.transform.rotation;
			if (pickedUp && animate)
			{
				// The layer weight rises at one per second while holding and falls at three per
				// second after release, so blending in takes a second and blending out a third of
				// one.
				if (weight < 1f)
				{
					weight += Time.deltaTime;
					if (enem.animatr)
						enem.animatr.SetLayerWeight(1, weight);
				}
			}
			else
				if (weight > 0f)
			{
				enem.animatr.SetLayerWeight(1, weight);
				weight -= Time.deltaTime*3;
			}
		}
		
		else if (0 < transform.childCount)
			Drop();

	}

	public bool isFull()
	{
		return pickedUp;
	}

	public void PickUp(Transform pickupObj, Vector3? pickupDir = null, Vector3? grabAxis = null)
	{
		if (isFull())
			return;
		pickupObj.transform.parent = transform;
		pickupObj.rigidbody.isKinematic = true;
		pickedUp = true;
		StartCoroutine(MovePickup(pickupObj, pickupDir, grabAxis));
        animate = true;
	}

	IEnumerator MovePickup(Transform pickupObj, Vector3? pickupDir = null, Vector3? grabAxis = null)
	{
		float timer = 0.0f;
		Vector3 startPos = pickupObj.position;
		Quaternion startRot = pickupObj.rotation;

		// Scaling time by ten finishes the slide in about 0.1 seconds; the loop also stops early
		// if the object is deactivated.
		while (timer < 1f && pickupObj.gameObject.activeInHierarchy) {
			timer += Time.deltaTime*10;
			pickupObj.position = Vector3.Lerp(startPos, this.transform.position, timer);
			if (pickupDir != null)
			{
                Vector3 pDir = transform.TransformDirection(pickupDir.Value);
                // Turns the object's forward toward pickupDir and its up toward grabAxis, both
                // given in this hand's local space, with up defaulting to the hand's up.
                Vector3 uDir = transform.TransformDirection(grabAxis.HasValue ? grabAxis.Value : Vector3.up);
                Quaternion dir = Quaternion.LookRotation(pDir, uDir);
                pickupObj.rotation = Quaternion.Lerp(startRot, dir, timer);
			}
			else
				pickupObj.rotation = Quaternion.Lerp(startRot, transform.rotation, timer);
			yield return null;
		}
	}

	public void Drop()
	{
		if (transform.childCount > 0)
		{
			if (transform.GetChild(0).GetComponent<Item>())
				transform.GetChild(0).GetComponent<Item>().BeingPicked = false;
			transform.GetChild(0).rigidbody.isKinematic = false;
			transform.GetChild(0).collider.enabled = true;
			transform.GetChild(0).rigidbody.constraints = RigidbodyConstraints.None;
			transform.GetChild(0).parent = null;
		}
		pickedUp = false;
        animate = false;
	}

	public void Drop(Vector3 dropPos, Vector3 dropRot)
	{
		if (transform.childCount > 0)
		{
			Transform t = transform.GetChild(0);
			t.rigidbody.isKinematic = false;
			t.collider.enabled = true;
			t.parent = null;
			
			StartCoroutine(MoveDrop(t, dropPos, dropRot));
		}
		pickedUp = false;
	}
	
	IEnumerator MoveDrop(Transform pickupObj, Vector3 pos, Vector3 rot)
	{
		float timer = 0.0f;
		Vector3 startPos = pickupObj.position;
		Quaternion startRot = pickupObj.rotation;
		
		while (timer < 1f && pickupObj.gameObject.activeInHierarchy) {
			// Scaling time by five makes the drop slide take about 0.2 seconds.
			timer += Time.deltaTime*5;
			pickupObj.position = Vector3.Lerp(startPos, pos, timer);
			pickupObj.rotation = Quaternion.Lerp(startRot, Quaternion.Euler(rot), timer);
			yield return null;
		}
	}

	public void RemoveReference()
	{
		// Clears the held flags without unparenting the child.
		if (pickedUp && transform.childCount > 0)
		{
			pickedUp = false;
			animate = false;
		}
	}
}
