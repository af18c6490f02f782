// Stand-in for the Unity 4 shortcuts rigidbody, collider and camera on Component and GameObject, and for GameObject.CreatePrimitive.
namespace UnityEngine {
    public partial class Component {
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
    }

    public sealed partial class GameObject {
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        /// <summary>An object named after the shape with the matching collider: Sphere a SphereCollider, Capsule and
        /// Cylinder a CapsuleCollider, Cube a BoxCollider, Plane and Quad a MeshCollider. The renderer part is
        /// AddPrimitiveRenderer, which the rendering stand-in may implement in its own part of GameObject.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type) {
            GameObject go = new GameObject(type.ToString());
            AddPrimitiveRenderer(go, type);
            switch (type) {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                default: go.AddComponent<MeshCollider>(); break;
            }
            return go;
        }
        static partial void AddPrimitiveRenderer(GameObject go, PrimitiveType type);
    }
}
