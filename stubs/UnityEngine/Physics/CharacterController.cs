// Stand-in for UnityEngine.CharacterController, ControllerColliderHit and CollisionFlags: Move moves the transform, lands on (or steps up onto) a collider below, and reports what it moves into and the triggers it enters or leaves.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }

    public class ControllerColliderHit {
        internal Collider m_Collider;
        internal Vector3 m_MoveDirection;
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider == null ? null : m_Collider.attachedRigidbody; } }
        public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
        public Vector3 moveDirection { get { return m_MoveDirection; } }
    }

    public class CharacterController : Collider {
        public float height = 2f;
        public float radius = 0.5f;
        public Vector3 center = Vector3.zero;
        public float stepOffset = 0.3f;
        public float skinWidth = 0.08f;

        Vector3 vel;
        CollisionFlags flags;

        /// <summary>The last Move's displacement over that frame's deltaTime.</summary>
        public Vector3 velocity { get { return vel; } }

        internal override Bounds WorldBounds() { return CapsuleBounds(transform, center, radius, height, 1); }
        float Bottom { get { return bounds.min.y; } }

        public CollisionFlags Move(Vector3 motion) {
            flags = CollisionFlags.None;
            if (!IsLive) return flags;
            Vector3 start = transform.position;
            transform.position = start + motion;
            Collider ground = null;
            if (motion.y <= 0f) {
                float bottom = Bottom, oldBottom = bottom - motion.y;
                float top;
                ground = GroundUnder(bottom - 1e-4f, oldBottom + stepOffset + 1e-4f, out top);
                if (ground != null) { transform.position += Vector3.up * (top - bottom); flags |= CollisionFlags.Below; }
            }
            float dt = Time.deltaTime;
            vel = dt > 0f ? (transform.position - start) / dt : Vector3.zero;
            ReportContacts(motion, transform.position - start, ground);
            Physics.Triggers(this);
            return flags;
        }


        // Solid live colliders outside this controller's own hierarchy, not ignored against it.
        List<Collider> Others() {
            var list = new List<Collider>();
            foreach (Collider c in Physics.LiveColliders(Physics.AllLayers))
                if (c != this && !c.isTrigger && !c.transform.IsChildOf(transform) && !Physics.Ignored(this, c)) list.Add(c);
            return list;
        }
        // How far apart two boxes are along the axis that parts them most.
        static float Gap(Bounds a, Bounds c) {
            Vector3 d = a.min - c.max, e = c.min - a.max;
            return Mathf.Max(Mathf.Max(d.x, e.x), Mathf.Max(Mathf.Max(d.y, e.y), Mathf.Max(d.z, e.z)));
        }
        static bool Overlaps(float aMin, float aMax, float bMin, float bMax) { return aMin < bMax && bMin < aMax; }

        // The highest collider under the footprint whose top lies within [from, to].
        Collider GroundUnder(float from, float to, out float top) {
            Bounds b = bounds;
            Collider best = null; top = float.NegativeInfinity;
            foreach (Collider c in Others()) {
                Bounds cb = c.bounds;
                if (!Overlaps(b.min.x, b.max.x, cb.min.x, cb.max.x) || !Overlaps(b.min.z, b.max.z, cb.min.z, cb.max.z)) continue;
                float t = cb.max.y;
                if (t >= from && t <= to && t > top) { top = t; best = c; }
            }
            return best;
        }

        // Sends OnControllerColliderHit for the ground and each collider that the move (the displacement
        // it made) brought the controller up to, nearer than before, without its overlapping it before,
        // and sets the flags.
        void ReportContacts(Vector3 motion, Vector3 moved, Collider ground) {
            Bounds b = bounds;
            Bounds skin = new Bounds(b.center, b.size + Vector3.one * 2f * skinWidth), before = new Bounds(b.center - moved, b.size);
            var hits = new List<ControllerColliderHit>();
            foreach (Collider c in Others()) {
                Bounds cb = c.bounds;
                if (c != ground && (!skin.Intersects(cb) || before.Intersects(cb) || Gap(b, cb) >= Gap(before, cb) - 1e-5f)) continue;
                if (c == ground || cb.max.y <= b.min.y + skinWidth + 1e-3f) flags |= CollisionFlags.Below;
                else if (cb.min.y >= b.max.y - skinWidth - 1e-3f) flags |= CollisionFlags.Above;
                else flags |= CollisionFlags.Sides;
                hits.Add(new ControllerColliderHit { m_Collider = c, m_MoveDirection = motion.normalized });
            }
            foreach (ControllerColliderHit h in hits)
                if (!destroyed && gameObject.activeInHierarchy) gameObject.SendMessage("OnControllerColliderHit", h, SendMessageOptions.DontRequireReceiver);
        }
    }
}
