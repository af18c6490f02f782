// Stand-in for UnityEngine.Joint, the joint kinds and JointLimits: plain kept values, nothing is simulated.
namespace UnityEngine {
    public struct JointLimits { public float max; }

    public class Joint : Component {
        public Rigidbody connectedBody;
        public Vector3 anchor = Vector3.zero;
        public Vector3 axis = Vector3.right;
        public float breakForce = Mathf.Infinity;
        public float breakTorque = Mathf.Infinity;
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
