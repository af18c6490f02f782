// Stand-in for UnityEngine.NavMeshAgent, NavMeshObstacle, NavMesh, NavMeshPath and NavMeshHit: no mesh; the queries take every point to be on it and paths
// straight; agents walk straight, on the static colliders under them (at the nearest top).
using System.Collections.Generic;

namespace UnityEngine {
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public struct NavMeshHit {
        public Vector3 position;
    }

    public sealed class NavMeshPath {
        internal Vector3[] m_Corners = new Vector3[0];
        internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;
        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public NavMeshPathStatus status { get { return m_Status; } }
        internal void SetStraight(Vector3 from, Vector3 to) { m_Corners = new[] { from, to }; m_Status = NavMeshPathStatus.PathComplete; }
    }

    public static class NavMesh {
        /// <summary>The straight line: two corners, complete.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path) {
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }
        /// <summary>The point itself is on the mesh.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask) {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
        /// <summary>Nothing bounds the mesh: the ray reaches the target and hits nothing.</summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int passableMask) {
            hit = new NavMeshHit { position = targetPosition };
            return false;
        }
        public static int GetNavMeshLayerFromName(string layerName) { return layerName == "Default" ? 0 : layerName == "Not Walkable" ? 1 : layerName == "Jump" ? 2 : -1; }
    }

    public class NavMeshObstacle : Behaviour {
        public float radius = 0.5f;
        public float height = 2f;
        public bool carving;
        public float carvingMoveThreshold = 0.1f;
    }

    /// <summary>Walks straight towards its destination each frame: Engine.Frame calls NavMeshAgent.StepAll after Update.</summary>
    public class NavMeshAgent : Behaviour {
        static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();

        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float stoppingDistance;
        public float baseOffset;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public int walkableMask = -1;

        Vector3 dest, vel;
        Vector3? simPos;
        bool hasPathFlag, stopped;

        public NavMeshAgent() { agents.Add(this); }
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); if (!agents.Contains(this)) agents.Add(this); }

        /// <summary>Steps every live agent; the frame loop calls it once a frame, after Update.</summary>
        public static void StepAll(float deltaTime) {
            agents.RemoveAll(a => a.destroyed);
            foreach (NavMeshAgent a in agents.ToArray()) a.Step(deltaTime);
        }

        bool Live { get { return enabled && !destroyed && gameObject != null && !gameObject.isAsset && gameObject.activeInHierarchy; } }
        Vector3 Offset { get { return Vector3.up * baseOffset; } }
        // Where the agent stands on the (imagined) mesh.
        Vector3 MeshPos { get { return (updatePosition || !simPos.HasValue ? transform.position : simPos.Value) - Offset; } }

        // The point on the mesh nearest p: over p, the top of the static solid collider (no rigidbody, not
        // a trigger: what a mesh is baked from) nearest p's height, whether p is above or sunk below it;
        // else p itself.
        static Vector3 OnMesh(Vector3 p) {
            Vector3 best = p;
            float gap = Mathf.Infinity;
            foreach (Collider c in Physics.LiveColliders(Physics.AllLayers)) {
                Bounds b = c.bounds;
                if (c.isTrigger || c.attachedRigidbody != null || p.x < b.min.x || p.x > b.max.x || p.z < b.min.z || p.z > b.max.z) continue;
                if (Mathf.Abs(b.max.y - p.y) < gap) { gap = Mathf.Abs(b.max.y - p.y); best = new Vector3(p.x, b.max.y, p.z); }
            }
            return best;
        }

        public Vector3 destination { get { return hasPathFlag ? dest : MeshPos; } set { SetDestination(value); } }
        public bool SetDestination(Vector3 target) { dest = OnMesh(target); hasPathFlag = true; return true; }
        public bool hasPath { get { return hasPathFlag; } }
        public bool pathPending { get { return false; } }
        public bool isOnOffMeshLink { get { return false; } }
        public NavMeshPathStatus pathStatus { get { return hasPathFlag ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid; } }
        public float remainingDistance { get { return hasPathFlag ? Vector3.Distance(MeshPos, dest) : 0f; } }
        public Vector3 pathEndPosition { get { return hasPathFlag ? dest : MeshPos; } }
        public Vector3 steeringTarget { get { return hasPathFlag ? dest : MeshPos; } }
        public Vector3 velocity { get { return vel; } }

        public NavMeshPath path { get { var p = new NavMeshPath(); if (hasPathFlag) p.SetStraight(MeshPos, dest); return p; } }
        public void Stop() { stopped = true; vel = Vector3.zero; }
        public void Resume() { stopped = false; }
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) { return NavMesh.Raycast(MeshPos, targetPosition, out hit, walkableMask); }

        /// <summary>Walks straight towards the destination at speed, stopping within stoppingDistance, on
        /// the mesh under it (its height that of the mesh plus baseOffset), and turns (if updateRotation)
        /// towards the way it walks at angularSpeed.</summary>
        internal void Step(float dt) {
            if (!Live) return;
            if (updatePosition || !simPos.HasValue) simPos = transform.position;
            if (!hasPathFlag || stopped || dt <= 0f) { vel = Vector3.zero; return; }
            Vector3 to = dest - MeshPos;
            float dist = to.magnitude, step = Mathf.Min(speed * dt, dist - stoppingDistance);
            if (step <= 1e-6f) { vel = Vector3.zero; return; }
            Vector3 dir = to / dist, move = dir * step;
            vel = move / dt;
            simPos = OnMesh(MeshPos + move) + Offset;
            if (updatePosition) transform.position = simPos.Value;
            Vector3 flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f) {
                Quaternion want = Quaternion.LookRotation(flat), now = transform.rotation;
                float angle = Quaternion.Angle(now, want);
                transform.rotation = angle <= angularSpeed * dt ? want : Quaternion.Slerp(now, want, angularSpeed * dt / angle);
            }
        }
    }
}
