// Stand-in for UnityEngine.Joint and the joint kinds with their setting structs: plain kept values, nothing is simulated.
namespace UnityEngine {
    public struct JointLimits { public float min, max, minBounce, maxBounce; }
    public struct JointSpring { public float spring, damper, targetPosition; }
    public struct JointMotor { public float targetVelocity, force; public bool freeSpin; }
    public struct SoftJointLimit { public float limit, spring, damper, bounciness; }

    public class Joint : Component {
        public Rigidbody connectedBody;
        public Vector3 anchor = Vector3.zero;
        public Vector3 axis = Vector3.right;
        public Vector3 connectedAnchor = Vector3.zero;
        public bool autoConfigureConnectedAnchor = true;
        public float breakForce = Mathf.Infinity;
        public float breakTorque = Mathf.Infinity;
        public bool enableCollision;
    }

    public class FixedJoint : Joint { }

    public class HingeJoint : Joint {
        public JointLimits limits;
        public bool useLimits;
        public JointSpring spring;
        public bool useSpring;
        public JointMotor motor;
        public bool useMotor;
        public float angle { get { return 0f; } }
        public float velocity { get { return 0f; } }
    }

    public class SpringJoint : Joint {
        public float spring = 10f;
        public float damper = 0.2f;
        public float minDistance;
        public float maxDistance;
    }

    public class CharacterJoint : Joint {
        public Vector3 swingAxis = Vector3.up;
        public SoftJointLimit lowTwistLimit, highTwistLimit, swing1Limit, swing2Limit;
    }
}
