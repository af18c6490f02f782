// Stand-in for UnityEngine.NavMeshAgent, NavMeshObstacle, NavMesh, NavMeshPath and NavMeshHit: no mesh; every point is on it, paths are straight, agents walk straight.
using System.Collections.Generic;

namespace UnityEngine {
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }

    public struct NavMeshHit {
        public Vector3 position;
        public Vector3 normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public sealed class NavMeshPath {
        internal Vector3[] m_Corners = new Vector3[0];
        internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;
        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public NavMeshPathStatus status { get { return m_Status; } }
        public int GetCornersNonAlloc(Vector3[] results) {
            int n = Mathf.Min(results.Length, m_Corners.Length);
            System.Array.Copy(m_Corners, results, n);
            return n;
        }
        public void ClearCorners() { m_Corners = new Vector3[0]; m_Status = NavMeshPathStatus.PathInvalid; }
        internal void SetStraight(Vector3 from, Vector3 to) { m_Corners = new[] { from, to }; m_Status = NavMeshPathStatus.PathComplete; }
    }

    public static class NavMesh {
        public const int AllAreas = -1;
        public static float avoidancePredictionTime = 2f;
        public static int pathfindingIterationsPerFrame = 100;

        /// <summary>The straight line: two corners, complete.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path) {
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }
        /// <summary>The point itself is on the mesh.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask) {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
            return true;
        }
        /// <summary>Nothing bounds the mesh: the ray reaches the target and hits nothing.</summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int passableMask) {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = Vector3.Distance(sourcePosition, targetPosition), mask = 1, hit = false };
            return false;
        }
        /// <summary>No edges: the nearest edge is the point itself, not a hit.</summary>
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int passableMask) {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.zero, distance = Mathf.Infinity, mask = 1, hit = false };
            return false;
        }
        public static int GetNavMeshLayerFromName(string layerName) { return layerName == "Default" ? 0 : layerName == "Not Walkable" ? 1 : layerName == "Jump" ? 2 : -1; }
        public static void SetLayerCost(int layer, float cost) { }
        public static float GetLayerCost(int layer) { return 1f; }
    }

    public class NavMeshObstacle : Behaviour {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 velocity;
        public bool carving;
        public float carvingMoveThreshold = 0.1f;
    }

    /// <summary>Walks straight towards its destination each frame: Engine.Frame calls NavMeshAgent.StepAll after Update.</summary>
    public class NavMeshAgent : Behaviour {
        static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();

        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public float height = 2f;
        public float baseOffset;
        public bool autoBraking = true;
        public bool autoRepath = true;
        public bool autoTraverseOffMeshLink = true;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public int avoidancePriority = 50;
        public int walkableMask = -1;

        Vector3 dest, vel, desired;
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

        public Vector3 destination { get { return hasPathFlag ? dest : MeshPos; } set { SetDestination(value); } }
        public bool SetDestination(Vector3 target) { dest = target; hasPathFlag = true; return true; }
        public bool hasPath { get { return hasPathFlag; } }
        public bool pathPending { get { return false; } }
        public bool isPathStale { get { return false; } }
        public bool isOnNavMesh { get { return Live; } }
        public bool isOnOffMeshLink { get { return false; } }
        public bool isStopped { get { return stopped; } set { stopped = value; if (value) vel = Vector3.zero; } }
        public NavMeshPathStatus pathStatus { get { return hasPathFlag ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid; } }
        public float remainingDistance { get { return hasPathFlag ? Vector3.Distance(MeshPos, dest) : 0f; } }
        public Vector3 pathEndPosition { get { return hasPathFlag ? dest : MeshPos; } }
        public Vector3 steeringTarget { get { return hasPathFlag ? dest : MeshPos; } }
        public Vector3 velocity { get { return vel; } set { vel = value; } }
        public Vector3 desiredVelocity { get { return desired; } }
        public Vector3 nextPosition { get { return simPos ?? transform.position; } set { simPos = value; if (updatePosition) transform.position = value; } }

        public NavMeshPath path {
            get { var p = new NavMeshPath(); if (hasPathFlag) p.SetStraight(MeshPos, dest); return p; }
            set { if (value != null && value.m_Corners.Length > 0) SetDestination(value.m_Corners[value.m_Corners.Length - 1]); else ResetPath(); }
        }
        public bool SetPath(NavMeshPath p) { path = p; return hasPathFlag; }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath p) { p.SetStraight(MeshPos, targetPosition); return true; }
        public void ResetPath() { hasPathFlag = false; vel = desired = Vector3.zero; }
        public void Stop() { Stop(false); }
        public void Stop(bool stopUpdates) { stopped = true; vel = desired = Vector3.zero; }
        public void Resume() { stopped = false; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; simPos = newPosition; vel = Vector3.zero; return true; }
        public void Move(Vector3 offset) { if (updatePosition) transform.position += offset; simPos = (simPos ?? transform.position) + (updatePosition ? Vector3.zero : offset); }
        public void CompleteOffMeshLink() { }
        public void ActivateCurrentOffMeshLink(bool activated) { }
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) { return NavMesh.Raycast(MeshPos, targetPosition, out hit, walkableMask); }
        public bool SamplePathPosition(int passableMask, float maxDistance, out NavMeshHit hit) { return NavMesh.SamplePosition(MeshPos, out hit, maxDistance, passableMask); }
        public bool FindClosestEdge(out NavMeshHit hit) { return NavMesh.FindClosestEdge(MeshPos, out hit, walkableMask); }
        public void SetLayerCost(int layer, float cost) { }
        public float GetLayerCost(int layer) { return 1f; }

        /// <summary>Walks straight towards the destination at speed, stopping within stoppingDistance,
        /// and turns (if updateRotation) towards the way it walks at angularSpeed.</summary>
        internal void Step(float dt) {
            if (!Live) return;
            if (updatePosition || !simPos.HasValue) simPos = transform.position;
            desired = Vector3.zero;
            if (!hasPathFlag || stopped || dt <= 0f) { vel = Vector3.zero; return; }
            Vector3 to = dest - MeshPos;
            float dist = to.magnitude, step = Mathf.Min(speed * dt, dist - stoppingDistance);
            if (step <= 1e-6f) { vel = Vector3.zero; return; }
            Vector3 dir = to / dist, move = dir * step;
            desired = dir * speed;
            vel = move / dt;
            simPos = simPos.Value + move;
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
