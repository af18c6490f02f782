// Stand-in for UnityEngine.Collider and its shapes: kept values plus the world bounds (AABB) that the physics queries test against.
namespace UnityEngine {
    public class Collider : Component {
        bool enabledFlag = true;
        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
        public bool isTrigger;

        public Rigidbody attachedRigidbody { get { return gameObject == null ? null : gameObject.GetComponentInParent<Rigidbody>(); } }

        /// <summary>World axis-aligned box around the shape.</summary>
        public Bounds bounds { get { return transform == null ? new Bounds() : WorldBounds(); } }
        internal virtual Bounds WorldBounds() { return BoxBounds(transform, Vector3.zero, Vector3.one); }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        // Live on an active object, enabled, in the scene: what queries and contacts consider.
        internal bool IsLive { get { return enabled && !destroyed && gameObject != null && !gameObject.isAsset && gameObject.activeInHierarchy; } }

        // AABB of a local box (center, size) carried through the transform's scale, rotation and position.
        internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size) {
            Vector3 h = size * 0.5f;
            Bounds b = new Bounds(t.TransformPoint(center - h), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
            return b;
        }
        internal static float MaxAbs(float a, float b) { return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b)); }

        // AABB of a capsule: axis 0/1/2 in local space, ends are spheres of the scaled radius.
        internal static Bounds CapsuleBounds(Transform t, Vector3 center, float radius, float height, int direction) {
            Vector3 s = t.lossyScale;
            int a = Mathf.Clamp(direction, 0, 2);
            float r = radius * (a == 0 ? MaxAbs(s.y, s.z) : a == 1 ? MaxAbs(s.x, s.z) : MaxAbs(s.x, s.y));
            float half = Mathf.Max(height * 0.5f * Mathf.Abs(s[a]), r);
            Vector3 axis = Vector3.zero; axis[a] = 1f;
            Vector3 c = t.TransformPoint(center), d = (t.rotation * axis) * (half - r);
            Bounds b = new Bounds(c + d, Vector3.one * 2f * r);
            b.Encapsulate(new Bounds(c - d, Vector3.one * 2f * r));
            return b;
        }
    }

    public class BoxCollider : Collider {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Bounds WorldBounds() { return BoxBounds(transform, center, size); }
    }

    public class SphereCollider : Collider {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal override Bounds WorldBounds() {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), MaxAbs(s.y, s.z));
            return new Bounds(transform.TransformPoint(center), Vector3.one * 2f * r);
        }
    }

    public class CapsuleCollider : Collider {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>The axis of the height: 0 = x, 1 = y, 2 = z.</summary>
        public int direction = 1;
        internal override Bounds WorldBounds() { return CapsuleBounds(transform, center, radius, height, direction); }
    }

    /// <summary>The mesh is not read: the bounds are a unit box through the transform.</summary>
    public class MeshCollider : Collider {
        public Mesh sharedMesh;
    }

    /// <summary>The terrain is not read: the bounds are a unit box through the transform.</summary>
    public class TerrainCollider : Collider {
        public TerrainData terrainData;
    }
}
