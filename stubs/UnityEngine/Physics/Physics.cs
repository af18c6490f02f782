// Stand-in for UnityEngine.Physics, RaycastHit, Collision and ContactPoint: queries test rays, spheres and lines against the world bounds of live colliders;
// the fixed step moves rigidbodies against those bounds and sends the trigger and collision messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public struct RaycastHit {
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;
        internal int m_Triangle;
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider == null ? null : m_Collider.attachedRigidbody; } }
        /// <summary>The hit rigidbody's transform, else the collider's.</summary>
        public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : m_Collider == null ? null : m_Collider.transform; } }
        /// <summary>0 on a mesh collider (the mesh is not read), else -1.</summary>
        public int triangleIndex { get { return m_Triangle; } }
    }

    public struct ContactPoint {
        Vector3 m_Point, m_Normal;
        Collider m_This, m_Other;
        internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider) { m_Point = point; m_Normal = normal; m_This = thisCollider; m_Other = otherCollider; }
        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public Collider thisCollider { get { return m_This; } }
        public Collider otherCollider { get { return m_Other; } }
    }

    /// <summary>What OnCollisionEnter receives from the fixed step (Simulate).</summary>
    public class Collision {
        Collider m_Collider;
        Vector3 m_RelativeVelocity;
        ContactPoint[] m_Contacts;
        internal Collision(Collider other, Vector3 relativeVelocity, params ContactPoint[] contacts) { m_Collider = other; m_RelativeVelocity = relativeVelocity; m_Contacts = contacts; }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider == null ? null : m_Collider.attachedRigidbody; } }
        /// <summary>The hit rigidbody's transform, else the collider's.</summary>
        public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : m_Collider == null ? null : m_Collider.transform; } }
        public GameObject gameObject { get { Transform t = transform; return t == null ? null : t.gameObject; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }
    }

    public static class Physics {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static readonly HashSet<long> ignoredPairs = new HashSet<long>();
        static readonly int[] ignoredLayers = new int[32];

        // ---- Raycast ----
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(origin, direction, out h, distance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return First(Cast(origin, direction, 0f, distance, layerMask), out hitInfo); }
        public static bool Raycast(Ray ray, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, distance, layerMask); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray.origin, ray.direction, out hitInfo, distance); }

        // ---- RaycastAll: every hit, nearest first ----
        public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray.origin, ray.direction, distance, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Cast(origin, direction, 0f, distance, layerMask).ToArray(); }

        // ---- Linecast: a ray from start that ends at end ----
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit h; return Linecast(start, end, out h, layerMask); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask); }

        // ---- SphereCast: the ray against the bounds grown by the radius ----
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return First(Cast(origin, direction, radius, distance, layerMask), out hitInfo); }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask) { return SphereCast(ray.origin, radius, ray.direction, out hitInfo, distance, layerMask); }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance, int layerMask) { return Cast(origin, direction, radius, distance, layerMask).ToArray(); }

        // ---- Overlaps: colliders whose bounds come within the radius, nearest first ----
        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
            return LiveColliders(layerMask).Select(c => new { c, d = c.bounds.SqrDistance(position) }).Where(x => x.d <= radius * radius)
                .OrderBy(x => x.d).Select(x => x.c).ToArray();
        }

        // ---- Ignored pairs: kept, and honoured by CharacterController contacts and the fixed step ----
        public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) {
            if (collider1 == null || collider2 == null) return;
            if (ignore) ignoredPairs.Add(PairKey(collider1, collider2)); else ignoredPairs.Remove(PairKey(collider1, collider2));
        }
        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) return;
            if (ignore) { ignoredLayers[layer1] |= 1 << layer2; ignoredLayers[layer2] |= 1 << layer1; }
            else { ignoredLayers[layer1] &= ~(1 << layer2); ignoredLayers[layer2] &= ~(1 << layer1); }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return layer1 >= 0 && layer1 <= 31 && layer2 >= 0 && layer2 <= 31 && (ignoredLayers[layer1] & (1 << layer2)) != 0; }
        static long PairKey(Collider a, Collider b) {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }
        internal static bool Ignored(Collider a, Collider b) { return ignoredPairs.Contains(PairKey(a, b)) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer); }

        // ---- the fixed step: rigidbodies move and stop at what they hit; contacts are reported ----
        static readonly Dictionary<long, Collider[]> triggerPairs = new Dictionary<long, Collider[]>();
        static Dictionary<long, Collider[]> collisionPairs = new Dictionary<long, Collider[]>();

        /// <summary>Each awake non-kinematic rigidbody moves by its velocity (plus gravity, plus the pull of a
        /// SpringJoint, less its drag) unless a solid collider of another hierarchy is in the way: there it stops, just short
        /// of it, and both get OnCollisionEnter when the contact begins; it lasts while they touch. A FixedJoint's
        /// body is put back at its pose relative to the connected body. Then the trigger contacts.</summary>
        internal static void Simulate(float dt) {
            var bodies = new List<Rigidbody>();
            var joints = new List<Joint>();
            foreach (GameObject go in Engine.SceneObjects())
                if (!go.isAsset && go.activeInHierarchy)
                    foreach (Component c in go.components) {
                        Rigidbody r = c as Rigidbody;
                        if (r == null || r.isKinematic) continue;
                        Joint jt = r.GetComponents<Joint>().FirstOrDefault(o => o is FixedJoint || o is SpringJoint);
                        if (jt != null) jt.Join();
                        // A sleeping body wakes when its joint pulls it away from where it lies.
                        if (r.IsSleeping() && (jt == null || (jt.HeldPosition - r.transform.position).sqrMagnitude < 1e-8f)) continue;
                        r.WakeUp();
                        bodies.Add(r);
                        joints.Add(jt);
                    }
            Vector3[] from = bodies.Select(r => r.transform.position).ToArray();
            List<Collider> solid = LiveColliders(AllLayers).Where(c => !c.isTrigger).ToList();
            Bounds[] sb = solid.Select(c => c.bounds).ToArray();   // as the step began
            var hits = new List<KeyValuePair<Rigidbody, ContactPoint>>();
            for (int i = 0; i < bodies.Count; i++) {
                Rigidbody r = bodies[i];
                r.transform.position = from[i];   // not carried along by a parent body's move
                if (joints[i] is FixedJoint) continue;   // placed by its joint below
                if (r.useGravity) r.velocity += gravity * dt;
                SpringJoint s = joints[i] as SpringJoint;
                if (s != null) r.velocity += (s.spring * (s.HeldPosition - from[i]) - s.damper * (r.velocity - Velocity(s.connectedBody))) / r.mass * dt;
                r.velocity *= Mathf.Clamp01(1f - r.drag * dt);
                Vector3 d = r.velocity * dt;
                Collider own = r.GetComponents<Collider>().FirstOrDefault(c => c.IsLive && !c.isTrigger), hit = null;
                float best = d.magnitude;
                Bounds b = own == null ? new Bounds() : own.bounds;
                Ray ray = new Ray(b.center, d);
                Vector3 n = Vector3.zero;
                for (int j = 0; own != null && best > 0f && j < solid.Count; j++) {
                    Bounds e = new Bounds(sb[j].center, sb[j].size + b.size);
                    float t;
                    if (e.IntersectRay(ray, out t) && t >= 0f && t <= best && solid[j].transform.root != r.transform.root && !Ignored(own, solid[j])) { best = t; hit = solid[j]; n = FaceNormal(e, ray.GetPoint(t), ray.direction); }
                }
                if (hit == null) { r.transform.position += d; continue; }
                Vector3 at = ray.GetPoint(best) + n * 1e-3f;
                r.transform.position += at - b.center;
                hits.Add(new KeyValuePair<Rigidbody, ContactPoint>(r, new ContactPoint(hit.bounds.ClosestPoint(at), n, own, hit)));
            }
            for (int i = 0; i < bodies.Count; i++)
                if (joints[i] is FixedJoint) {
                    bodies[i].transform.position = joints[i].HeldPosition;
                    bodies[i].transform.rotation = joints[i].HeldRotation;
                    bodies[i].velocity = Velocity(joints[i].connectedBody);
                }
            // A contact lasts while the two still touch (within twice the gap a stopped body is left at).
            var now = collisionPairs.Where(p => p.Value[0].IsLive && p.Value[1].IsLive && Touch(p.Value[0].bounds, p.Value[1].bounds))
                .ToDictionary(p => p.Key, p => p.Value);
            foreach (var h in hits) {
                Collider own = h.Value.thisCollider, other = h.Value.otherCollider;
                Vector3 v = h.Key.velocity, rv = v - (other.attachedRigidbody == null ? Vector3.zero : other.attachedRigidbody.velocity);
                long key = PairKey(own, other);
                if (!now.ContainsKey(key) && own.IsLive && other.IsLive) {
                    now[key] = new[] { own, other };
                    own.gameObject.SendMessage("OnCollisionEnter", new Collision(other, rv, h.Value), SendMessageOptions.DontRequireReceiver);
                    if (own.IsLive && other.IsLive) other.gameObject.SendMessage("OnCollisionEnter", new Collision(own, rv, new ContactPoint(h.Value.point, -h.Value.normal, other, own)), SendMessageOptions.DontRequireReceiver);
                }
                if (h.Key.velocity == v) h.Key.velocity = Vector3.zero;   // stopped, unless a receiver gave it a new one
            }
            collisionPairs = now;
            Triggers(null);
        }

        /// <summary>OnTriggerEnter, Stay and Exit, to both objects, for a trigger collider that starts, keeps and
        /// stops overlapping another collider where one of the two has a Rigidbody or is a
        /// CharacterController. With only given (CharacterController.Move), that collider's Enter and Exit.</summary>
        internal static void Triggers(Collider only) {
            List<Collider> live = LiveColliders(AllLayers), others = only == null ? live : new List<Collider> { only };
            Bounds[] ob = others.Select(c => c.bounds).ToArray();
            var now = new Dictionary<long, Collider[]>();
            foreach (Collider t in live.Where(c => c.isTrigger)) {
                Bounds tb = t.bounds;
                for (int j = 0; j < others.Count; j++)
                    if (others[j] != t && tb.Intersects(ob[j]) && (Moves(t) || Moves(others[j])) && !Ignored(t, others[j]))
                        now[PairKey(t, others[j])] = new[] { t, others[j] };
            }
            foreach (var p in triggerPairs.Where(p => !now.ContainsKey(p.Key) && (only == null || p.Value.Contains(only))).ToList()) {
                triggerPairs.Remove(p.Key);
                Send(p.Value, "OnTriggerExit");
            }
            foreach (var p in now) {
                bool stay = triggerPairs.ContainsKey(p.Key);
                triggerPairs[p.Key] = p.Value;
                if (!stay || only == null) Send(p.Value, stay ? "OnTriggerStay" : "OnTriggerEnter");
            }
        }
        static bool Touch(Bounds a, Bounds b) { a.size += Vector3.one * 4e-3f; return a.Intersects(b); }
        static Vector3 Velocity(Rigidbody r) { return r == null ? Vector3.zero : r.velocity; }
        static bool Moves(Collider c) { return c is CharacterController || c.attachedRigidbody != null; }
        static void Send(Collider[] pair, string message) {
            for (int i = 0; i < 2; i++)
                if (pair[0].IsLive && pair[1].IsLive) pair[i].gameObject.SendMessage(message, pair[1 - i], SendMessageOptions.DontRequireReceiver);
        }

        // ---- the shared work ----
        /// <summary>Enabled colliders on active scene objects whose layer is in the mask.</summary>
        internal static List<Collider> LiveColliders(int layerMask) {
            var list = new List<Collider>();
            foreach (GameObject go in Engine.SceneObjects()) {
                if (go.isAsset || !go.activeInHierarchy || (layerMask & (1 << (go.layer & 31))) == 0) continue;
                foreach (Component c in go.components) { Collider col = c as Collider; if (col != null && col.IsLive) list.Add(col); }
            }
            return list;
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float distance, int layerMask) {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f || distance < 0f || float.IsNaN(distance)) return hits;
            Ray ray = new Ray(origin, direction);
            foreach (Collider c in LiveColliders(layerMask)) { RaycastHit h; if (RayAgainst(c, ray, radius, distance, out h)) hits.Add(h); }
            return hits.OrderBy(h => h.distance).ToList();
        }
        static bool First(List<RaycastHit> hits, out RaycastHit hitInfo) {
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        /// <summary>A ray (or a sphere of the radius moving along it) against one collider's bounds. A
        /// ray that starts inside the box does not hit it.</summary>
        internal static bool RayAgainst(Collider c, Ray ray, float radius, float maxDistance, out RaycastHit hit) {
            hit = new RaycastHit();
            Bounds b = c.bounds;
            if (radius > 0f) b = new Bounds(b.center, b.size + Vector3.one * 2f * radius);
            Vector3 o = ray.origin, lo = b.min, hi = b.max;
            if (o.x > lo.x && o.x < hi.x && o.y > lo.y && o.y < hi.y && o.z > lo.z && o.z < hi.z) return false;
            float d;
            if (!b.IntersectRay(ray, out d)) return false;
            d = Mathf.Max(0f, d);
            if (d > maxDistance) return false;
            Vector3 p = ray.GetPoint(d), n = FaceNormal(b, p, ray.direction);
            hit.m_Point = p - n * radius;
            hit.m_Normal = n;
            hit.m_Distance = d;
            hit.m_Collider = c;
            hit.m_Triangle = c is MeshCollider ? 0 : -1;
            return true;
        }

        // The normal of the face that p lies on: the nearest face, turned against the ray.
        static Vector3 FaceNormal(Bounds b, Vector3 p, Vector3 dir) {
            Vector3 lo = b.min, hi = b.max;
            int axis = 0; float best = float.MaxValue; float sign = 1f;
            for (int i = 0; i < 3; i++) {
                float dl = Mathf.Abs(p[i] - lo[i]), dh = Mathf.Abs(p[i] - hi[i]);
                float g = Mathf.Min(dl, dh);
                if (g < best - 1e-6f || (g <= best + 1e-6f && Mathf.Abs(dir[i]) > Mathf.Abs(dir[axis]))) {
                    best = g; axis = i;
                    sign = Mathf.Abs(dir[i]) > 1e-9f ? -Mathf.Sign(dir[i]) : (dl < dh ? -1f : 1f);
                }
            }
            Vector3 n = Vector3.zero; n[axis] = sign;
            return n;
        }
    }
}
