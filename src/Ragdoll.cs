using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Switches a character between its Animator and its limp body of child rigidbodies. Setting
/// ragdolled to true makes the body limp; setting it back to false starts the revive: the Animator
/// takes the bones again and plays "Revive" (lying on the back) or "ReviveStomach" (lying face
/// down), which the knockback waits out.
/// </summary>
public class Ragdoll : MonoBehaviour
{
	private bool isRagdolled;
	private Animator animatr;

	public bool ragdolled
	{
		get { return isRagdolled; }
		set
		{
			if (value == isRagdolled)
			{
				return;
			}
			isRagdolled = value;
			if (value)
			{
				GoLimp();
			}
			else
			{
				Revive();
			}
		}
	}

	void Awake()
	{
		animatr = GetComponent<Animator>();
	}

	public void EnableRagdoll()
	{
		ragdolled = true;
	}

	public void EnableRagdoll(Vector3 velocity)
	{
		ragdolled = true;
		SetVelocity(velocity);
	}

	/// <summary>
	/// The velocity goes to the given bone only, as a hit on that part would.
	/// </summary>
	public void EnableRagdoll(Vector3 velocity, GameObject bone)
	{
		ragdolled = true;
		if (bone && bone.rigidbody)
		{
			SetVelocity(velocity, bone.transform);
		}
		else
		{
			SetVelocity(velocity);
		}
	}

	public void SetVelocity(Vector3 velocity)
	{
		foreach (Rigidbody r in Parts())
		{
			r.WakeUp();
			r.velocity = velocity;
		}
	}

	public void SetVelocity(Vector3 velocity, Transform bone)
	{
		if (bone && bone.rigidbody)
		{
			bone.rigidbody.WakeUp();
			bone.rigidbody.velocity = velocity;
		}
	}

	/// <summary>
	/// The body's own bones: rigidbodies under this object, leaving out its root body, straps and items
	/// held in the hands, which keep their own physics. The bone a dead body is dragged by is an item
	/// too, but still one of the bones.
	/// </summary>
	List<Rigidbody> Parts()
	{
		List<Rigidbody> parts = new List<Rigidbody>();
		foreach (Rigidbody r in GetComponentsInChildren<Rigidbody>())
		{
			if (r.transform == transform || r.GetComponent<Strap>() || (r.GetComponent<Item>() && !r.GetComponent<RagdollObject>()))
			{
				continue;
			}
			parts.Add(r);
		}
		return parts;
	}

	void GoLimp()
	{
		if (!animatr)
		{
			animatr = GetComponent<Animator>();
		}
		if (animatr)
		{
			animatr.enabled = false;
		}
		foreach (Rigidbody r in Parts())
		{
			r.isKinematic = false;
			r.WakeUp();
		}
	}

	void Revive()
	{
		if (!animatr)
		{
			animatr = GetComponent<Animator>();
		}
		Transform hips = animatr ? animatr.GetBoneTransform(HumanBodyBones.Hips) : null;
		bool faceDown = false;
		if (hips)
		{
			// The body is stood up where the hips came to rest, and it gets up from its back or
			// its stomach by which way the chest faces.
			Vector3 rest = hips.position;
			faceDown = Vector3.Dot(hips.forward, Vector3.up) < 0f;
			Vector3 hipsPos = hips.position;
			Quaternion hipsRot = hips.rotation;
			transform.position = new Vector3(rest.x, transform.position.y, rest.z);
			hips.position = hipsPos;
			hips.rotation = hipsRot;
		}
		foreach (Rigidbody r in Parts())
		{
			r.velocity = Vector3.zero;
			r.angularVelocity = Vector3.zero;
			r.isKinematic = true;
		}
		if (animatr && animatr.gameObject.activeInHierarchy)
		{
			animatr.enabled = true;
			animatr.CrossFade(faceDown ? "ReviveStomach" : "Revive", 0.2f);
		}
	}
}
