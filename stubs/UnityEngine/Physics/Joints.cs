// Stand-in for UnityEngine.Joint, the joint kinds and JointLimits: the fixed step (Physics.Simulate) keeps a FixedJoint's body at its
// pose relative to the connected body (the world when none) and pulls a SpringJoint's body by spring and damper; the other kinds keep their values.
namespace UnityEngine {
    public struct JointLimits { public float max; }

    public class Joint : Component {
        public Rigidbody connectedBody;
        public Vector3 anchor = Vector3.zero;
        public Vector3 axis = Vector3.right;
        public float breakForce = Mathf.Infinity;
        public float breakTorque = Mathf.Infinity;

        // The body's pose in the connected body's frame (the world's when none, or once it is destroyed), taken when the step first
        // sees the joint or a new connected body.
        bool joined;
        Transform frame;
        Vector3 relPosition;
        Quaternion relRotation;

        internal void Join() {
            Transform by = connectedBody == null ? null : connectedBody.transform;
            if (joined && ReferenceEquals(frame, by)) return;
            joined = true;
            frame = by;
            relPosition = by == null ? transform.position : Quaternion.Inverse(by.rotation) * (transform.position - by.position);
            relRotation = by == null ? transform.rotation : Quaternion.Inverse(by.rotation) * transform.rotation;
        }
        /// <summary>The body's place and rotation by the connected body's pose now.</summary>
        internal Vector3 HeldPosition { get { return ReferenceEquals(frame, null) ? relPosition : frame.position + frame.rotation * relPosition; } }
        internal Quaternion HeldRotation { get { return ReferenceEquals(frame, null) ? relRotation : frame.rotation * relRotation; } }
    }

    public class FixedJoint : Joint { }

    public class HingeJoint : Joint {
        public JointLimits limits;
    }

    public class SpringJoint : Joint {
        public float spring = 10f;
        public float damper = 0.2f;
    }

    public class CharacterJoint : Joint { }
}
