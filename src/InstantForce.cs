/*
 * Prepares a rigidbody to be thrown when it starts: it clears the player's target, optionally
 * unparents, frees the physics, applies the configured motion once, optionally starts slow motion,
 * then removes this component.
 */
using UnityEngine;

public class InstantForce : MonoBehaviour
{
    #region Variables

    public Vector3 velocity;
    public Vector3 force;
    public Vector3 relativeForce;
    public Vector3 torque;
    public Vector3 relativeTorque;
    /// <summary>
    /// Guards ApplyToObject so repeated calls add no further impulse.
    /// </summary>
    private bool appliedToObject;
    public bool useOnStart = true;
    public bool noParent = true;
    public bool slowmotion;

    #endregion

    #region Default Functions

    void Start()
    {
        Player.Get.TargetedObject = null;

        rigidbody.constraints = RigidbodyConstraints.None;

        if (noParent)
            transform.parent = null;

        rigidbody.isKinematic = false;
        rigidbody.constraints = RigidbodyConstraints.None;

        if (useOnStart)
            ApplyToObject();

        if (slowmotion)
            Player.Get.SlowMotion();

        Destroy(this);
    }

    void Update()
    {

    }

    #endregion 

    #region Own Functions
    public void ApplyToObject()
    {
        if (!appliedToObject)
        {
            rigidbody.WakeUp();
            // Velocity is set in local axes and converted to world space, while force and torque
            // are world-space and their relative counterparts local.
            rigidbody.velocity = transform.TransformDirection(velocity);

            rigidbody.AddForce(force);
            rigidbody.AddRelativeForce(relativeForce);

            
            rigidbody.AddTorque(torque);
            rigidbody.AddRelativeTorque(relativeTorque);

            appliedToObject = true;
        }
    }
    #endregion
}
