// Stand-in for UnityEngine.Rigidbody and its enums: forces change the kept velocities as their ForceMode says, Move* set the transform; the fixed step
// (Physics.Simulate) moves an awake non-kinematic body by its velocity, with gravity, until it stops at what it hits.
using System;

namespace UnityEngine {
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    [Flags]
    public enum RigidbodyConstraints {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    public class Rigidbody : Component {
        /// <summary>
        /// The fixed step in this stub never turns the body by angVel, unlike Unity.
        /// </summary>
        Vector3 vel, angVel;
        bool sleeping, kinematic;

        public float mass = 1f;
        public float drag = 0f;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        /// <summary>Switched off, it wakes the body.</summary>
        public bool isKinematic { get { return kinematic; } set { if (kinematic && !value) sleeping = false; kinematic = value; } }
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public float maxAngularVelocity = 7f;

        public Vector3 velocity { get { return vel; } set { vel = value; if (value != Vector3.zero) sleeping = false; } }
        public Vector3 angularVelocity { get { return angVel; } set { angVel = value; if (value != Vector3.zero) sleeping = false; } }
        public bool freezeRotation {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
        }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        /// <summary>
        /// Sets the transform at once, unlike Unity, which moves the body there during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        public void Sleep() { sleeping = true; vel = Vector3.zero; angVel = Vector3.zero; }
        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() { return sleeping; }

        // ---- forces: a velocity change, once; Force and Acceleration count one fixed step ----
        Vector3 Change(Vector3 f, ForceMode mode) {
            float m = mass > 0f ? mass : 1f;
            switch (mode) {
                case ForceMode.Force: return f / m * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / m;
                default: return f;
            }
        }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode) {
            if (isKinematic) return;
            // The velocity changes at once; in Unity an added force takes effect in the next
            // physics step, so velocity read before it is unchanged.
            Vector3 dv = Change(force, mode);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) dv.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) dv.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) dv.z = 0f;
            vel += dv;
            sleeping = false;
        }
        public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force)); }

        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode) {
            if (isKinematic) return;
            // Torque is divided by mass here, unlike Unity, which uses the body's inertia tensor.
            Vector3 dw = Change(torque, mode);
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) dw.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) dw.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) dw.z = 0f;
            angVel = Vector3.ClampMagnitude(angVel + dw, maxAngularVelocity);
            sleeping = false;
        }
        public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.TransformDirection(torque)); }
    }
}
