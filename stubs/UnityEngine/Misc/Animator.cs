// Stand-in for Mecanim: Animator, its state info, runtime and override controllers, IK goals, target matching and the humanoid bone list. No pose is computed; parameters, weights and IK goals keep what is set, and each layer's state runs on Time.time so that waits on normalizedTime and transitions end. Enabled again (after a ragdoll), it puts the transforms under it back to the local pose they had when it first ran, as the engine poses them from its clips.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
    public enum HumanBodyBones {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw,
        LeftThumbProximal, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
        LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
        LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal,
        RightThumbProximal, RightThumbIntermediate, RightThumbDistal, RightIndexProximal, RightIndexIntermediate, RightIndexDistal,
        RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal, RightRingProximal, RightRingIntermediate, RightRingDistal,
        RightLittleProximal, RightLittleIntermediate, RightLittleDistal,
        LastBone
    }
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum AvatarTarget { Root, Body, LeftFoot, RightFoot, LeftHand, RightHand }

    public struct MatchTargetWeightMask {
        public Vector3 positionXYZWeight;
        public float rotationWeight;
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight) { this.positionXYZWeight = positionXYZWeight; this.rotationWeight = rotationWeight; }
    }

    public struct AnimationInfo {
        public float weight;
    }

    public struct AnimatorStateInfo {
        internal string stateName;
        internal string layerName;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool loop { get; internal set; }
        public bool IsName(string name) { return stateName != null && (name == stateName || name == layerName + "." + stateName); }
    }

    public class RuntimeAnimatorController : Object {
        // What the controller asset would say; the start and the tests may fill these in. A state
        // not listed lasts one second (missing art) and then the layer returns to defaultState,
        // which loops, as do the states in loopingStates.
        public string defaultState = "";
        public int layerCount = 1;
        public readonly Dictionary<string, float> stateLengths = new Dictionary<string, float>();
        public readonly HashSet<string> loopingStates = new HashSet<string>();

        internal virtual RuntimeAnimatorController Source { get { return this; } }
    }

    public sealed class AnimatorOverrideController : RuntimeAnimatorController {
        readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController;
        public AnimationClip this[string name] {
            get { AnimationClip c; return overrides.TryGetValue(name, out c) ? c : null; }
            // The clip is only stored. LengthOf still reads the base controller's lengths, so an
            // override does not change how long a state lasts here, whereas in Unity the state
            // plays the override clip.
            set { overrides[name] = value; }
        }
        internal override RuntimeAnimatorController Source { get { return runtimeAnimatorController == null ? this : runtimeAnimatorController.Source; } }
    }

    public sealed class Animator : Behaviour {
        static readonly List<Animator> live = new List<Animator>();
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        class Layer { public string current = null; public float currentStart; public string next; public float nextStart, transitionEnd; public float weight; }
        class Match { public Vector3 position; public Quaternion rotation; public MatchTargetWeightMask mask; public float targetTime; public string state; }
        class Goal { public Vector3? position; public Quaternion? rotation; public float positionWeight, rotationWeight; }
        class Bone { public Transform t; public Vector3 position; public Quaternion rotation; }

        Dictionary<int, float> floats = new Dictionary<int, float>();
        Dictionary<int, int> ints = new Dictionary<int, int>();
        Dictionary<int, bool> bools = new Dictionary<int, bool>();
        Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
        Dictionary<AvatarIKGoal, Goal> goals = new Dictionary<AvatarIKGoal, Goal>();
        Match match;
        List<Bone> pose;
        float clock, clockAt, speedValue = 1f;
        Vector3 lookAtPosition;
        float lookAtWeight;

        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;

        public Animator() { lock (live) live.Add(this); clockAt = Time.time; }
        internal override void ResetRuntimeState() {
            base.ResetRuntimeState();
            floats = new Dictionary<int, float>(floats);
            ints = new Dictionary<int, int>(ints);
            bools = new Dictionary<int, bool>(bools);
            layers = new Dictionary<int, Layer>();
            goals = new Dictionary<AvatarIKGoal, Goal>();
            match = null;
            pose = null;
            clock = 0f; clockAt = Time.time;
            lock (live) live.Add(this);
        }

        // ---- the pose: the transforms under it as they were when it first ran, put back when it is enabled again ----
        void RecordPose() {
            pose = new List<Bone>();
            foreach (Transform t in GetComponentsInChildren<Transform>(true)) if (t != transform) pose.Add(new Bone { t = t, position = t.localPosition, rotation = t.localRotation });
        }
        internal override void CallEnable() {
            if (!enableCalled && pose != null)
                foreach (Bone b in pose) if (b.t && b.t.IsChildOf(transform)) { b.t.localPosition = b.position; b.t.localRotation = b.rotation; }
            base.CallEnable();
        }

        // ---- hashes and parameters ----
        public static int StringToHash(string name) {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int hash = (int)~crc;
            lock (hashNames) hashNames[hash] = name;
            return hash;
        }
        static string NameOf(int hash) { string n; lock (hashNames) return hashNames.TryGetValue(hash, out n) ? n : "#" + hash; }

        /// <summary>
        /// Any name is stored, and no parameter here drives a transition. Unity warns about a
        /// parameter the controller lacks and evaluates transitions from these values.
        /// </summary>
        public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[StringToHash(name)] = value; }
        public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
        public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }
        /// <summary>
        /// Stays true until ResetTrigger, since no transition here consumes it. In Unity, a
        /// transition that uses the trigger clears it.
        /// </summary>
        public void SetTrigger(string name) { bools[StringToHash(name)] = true; }
        public void ResetTrigger(string name) { bools[StringToHash(name)] = false; }

        // ---- layers and states ----
        RuntimeAnimatorController Controller { get { return runtimeAnimatorController == null ? null : runtimeAnimatorController.Source; } }
        public int layerCount { get { return runtimeAnimatorController == null ? 0 : Controller.layerCount; } }
        public float GetLayerWeight(int layerIndex) { return layerIndex == 0 ? 1f : LayerAt(layerIndex).weight; }
        public void SetLayerWeight(int layerIndex, float weight) { if (layerIndex != 0) LayerAt(layerIndex).weight = weight; }

        public float speed { get { return speedValue; } set { Now(); speedValue = value; } }
        /// <summary>
        /// Fixed at zero because no clip moves anything here. In Unity it is the root motion of the
        /// last evaluated frame.
        /// </summary>
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public float leftFeetBottomHeight { get { return 0f; } }
        public float rightFeetBottomHeight { get { return 0f; } }

        // The animator's own clock: Time.time scaled by speed.
        float Now() {
            float t = Time.time;
            if (t > clockAt) clock += (t - clockAt) * speedValue;
            clockAt = t;
            return clock;
        }
        Layer LayerAt(int index) {
            Layer l;
            if (!layers.TryGetValue(index, out l)) layers[index] = l = new Layer { current = DefaultState, currentStart = Now() };
            return l;
        }
        string DefaultState { get { RuntimeAnimatorController c = Controller; return c == null ? "" : c.defaultState; } }
        float LengthOf(string state) {
            RuntimeAnimatorController c = Controller;
            float len;
            return c != null && c.stateLengths.TryGetValue(state, out len) && len > 0f ? len : 1f;
        }
        bool Loops(string state) { RuntimeAnimatorController c = Controller; return state == DefaultState || (c != null && c.loopingStates.Contains(state)); }

        // Ends a finished transition, and returns a finished state that does not loop to the default.
        Layer Settle(int index) {
            Layer l = LayerAt(index < 0 ? 0 : index);
            float now = Now();
            if (l.next != null && now >= l.transitionEnd) { l.current = l.next; l.currentStart = l.nextStart; l.next = null; }
            while (l.next == null && !Loops(l.current) && now >= l.currentStart + LengthOf(l.current)) {
                l.currentStart += LengthOf(l.current);
                l.current = DefaultState;
            }
            return l;
        }
        AnimatorStateInfo Info(int index, string state, float start) {
            float len = LengthOf(state);
            return new AnimatorStateInfo { stateName = state, layerName = index == 0 ? "Base Layer" : "Layer " + index, length = len, loop = Loops(state), normalizedTime = (Now() - start) / len };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { Layer l = Settle(layerIndex); return Info(layerIndex, l.current, l.currentStart); }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { Layer l = Settle(layerIndex); return l.next == null ? new AnimatorStateInfo() : Info(layerIndex, l.next, l.nextStart); }
        public bool IsInTransition(int layerIndex) { return Settle(layerIndex).next != null; }
        public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex) {
            Settle(layerIndex);
            // One entry of weight 1 whenever a controller is set, whatever the state. Unity lists
            // the clips actually playing, with their blend weights.
            return runtimeAnimatorController == null ? new AnimationInfo[0] : new[] { new AnimationInfo { weight = 1f } };
        }

        // The state starts now on the base layer.
        public void Play(string stateName) {
            Layer l = Settle(0);
            // Any name is accepted, and an unknown state just lasts the one-second default. Unity
            // logs that the state could not be found.
            l.current = stateName; l.currentStart = Now(); l.next = null;
        }

        // The transition lasts transitionDuration times the length of the state it goes to; that
        // state's time starts with the transition.
        public void CrossFade(string stateName, float transitionDuration) {
            if (transitionDuration <= 0f) { Play(stateName); return; }
            Layer l = Settle(0);
            float now = Now();
            l.next = stateName; l.nextStart = now; l.transitionEnd = now + transitionDuration * LengthOf(stateName);
        }
        public void CrossFade(int stateNameHash, float transitionDuration) { CrossFade(NameOf(stateNameHash), transitionDuration); }

        public void ForceStateNormalizedTime(float normalizedTime) { Layer l = Settle(0); l.currentStart = Now() - normalizedTime * LengthOf(l.current); }
        public void StopPlayback() { }

        // ---- target matching: the root reaches the target when the state reaches targetNormalizedTime ----
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime) {
            MatchTarget(matchPosition, matchRotation, targetBodyPart, weightMask, startNormalizedTime, 1f);
        }
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime) {
            Layer l = Settle(0);
            // startNormalizedTime and targetBodyPart are not used. The root jumps to the weighted
            // target once the state reaches targetNormalizedTime or is left, whereas Unity moves
            // the chosen body part gradually between the two normalized times.
            match = new Match { position = matchPosition, rotation = matchRotation, mask = weightMask, targetTime = targetNormalizedTime, state = l.next ?? l.current };
        }
        public bool isMatchingTarget { get { CheckMatch(); return match != null; } }
        public void InterruptMatchTarget() { if (match != null) ApplyMatch(); match = null; }

        void CheckMatch() {
            if (match == null) return;
            Layer l = Settle(0);
            if (l.next == match.state) return;
            if (l.current != match.state || (Now() - l.currentStart) / LengthOf(l.current) >= match.targetTime) { ApplyMatch(); match = null; }
        }
        void ApplyMatch() {
            Transform t = transform;
            if (t == null) return;
            Vector3 p = t.position, w = match.mask.positionXYZWeight;
            t.position = new Vector3(Mathf.Lerp(p.x, match.position.x, w.x), Mathf.Lerp(p.y, match.position.y, w.y), Mathf.Lerp(p.z, match.position.z, w.z));
            t.rotation = Quaternion.Slerp(t.rotation, match.rotation, match.mask.rotationWeight);
        }

        // ---- IK: goals keep what is set; an unset goal is where its bone (or the object) is ----
        Goal GoalAt(AvatarIKGoal g) { Goal x; if (!goals.TryGetValue(g, out x)) goals[g] = x = new Goal(); return x; }
        static HumanBodyBones BoneOf(AvatarIKGoal g) {
            switch (g) { case AvatarIKGoal.LeftFoot: return HumanBodyBones.LeftFoot; case AvatarIKGoal.RightFoot: return HumanBodyBones.RightFoot; case AvatarIKGoal.LeftHand: return HumanBodyBones.LeftHand; default: return HumanBodyBones.RightHand; }
        }
        /// <summary>
        /// IK goals are only stored and read back, and no bone moves toward them. Unity solves
        /// humanoid IK after OnAnimatorIK.
        /// </summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { GoalAt(goal).position = goalPosition; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { GoalAt(goal).rotation = goalRotation; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { GoalAt(goal).positionWeight = value; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { GoalAt(goal).rotationWeight = value; }
        public Vector3 GetIKPosition(AvatarIKGoal goal) {
            Goal g = GoalAt(goal);
            if (g.position.HasValue) return g.position.Value;
            Transform bone = GetBoneTransform(BoneOf(goal));
            return bone != null ? bone.position : transform.position;
        }
        public Quaternion GetIKRotation(AvatarIKGoal goal) {
            Goal g = GoalAt(goal);
            if (g.rotation.HasValue) return g.rotation.Value;
            Transform bone = GetBoneTransform(BoneOf(goal));
            return bone != null ? bone.rotation : transform.rotation;
        }
        /// <summary>
        /// Stored only and never read. Unity turns the head and body toward this point during the
        /// IK pass.
        /// </summary>
        public void SetLookAtPosition(Vector3 lookAtPosition) { this.lookAtPosition = lookAtPosition; }
        public void SetLookAtWeight(float weight) { lookAtWeight = weight; }

        // ---- bones: the descendant named after the bone ("LeftHand", "Left Hand", "rig:LeftHand") ----
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) {
            if (transform == null) return null;
            // Bones are found by a breadth-first name search that ignores anything up to the last
            // colon and any non-alphanumeric character. Unity maps bones through the humanoid
            // avatar instead.
            string want = humanBoneId.ToString().ToLowerInvariant();
            var queue = new Queue<Transform>();
            for (int i = 0; i < transform.childCount; i++) queue.Enqueue(transform.GetChild(i));
            while (queue.Count > 0) {
                Transform t = queue.Dequeue();
                if (Plain(t.name) == want) return t;
                for (int i = 0; i < t.childCount; i++) queue.Enqueue(t.GetChild(i));
            }
            return null;
        }
        static string Plain(string name) {
            int colon = name.LastIndexOf(':');
            var sb = new StringBuilder();
            foreach (char c in name.Substring(colon + 1)) if (char.IsLetterOrDigit(c)) sb.Append(char.ToLowerInvariant(c));
            return sb.ToString();
        }

        /// <summary>
        /// Unity's animation step for every enabled Animator on an active object, to be run by the
        /// frame loop after Update and coroutines, before LateUpdate: finishes target matching and
        /// sends OnAnimatorMove, then OnAnimatorIK(0), to the object's scripts.
        /// </summary>
        internal static void UpdateAll() {
            Animator[] all;
            lock (live) { live.RemoveAll(a => a.destroyed); all = live.ToArray(); }
            foreach (Animator a in all) {
                if (a.destroyed || !a.enabled || a.gameObject == null || !a.gameObject.activeInHierarchy || a.gameObject.isAsset) continue;
                if (a.pose == null) a.RecordPose();
                a.CheckMatch();
                foreach (Component c in a.gameObject.GetComponents(typeof(MonoBehaviour)))
                    if (!c.destroyed && ((MonoBehaviour)c).enabled && ((MonoBehaviour)c).started) Engine.Call((MonoBehaviour)c, "OnAnimatorMove", null, false);
                // OnAnimatorIK is sent for layer 0 only, whatever the controller's IK Pass
                // settings. Unity calls it for each layer that has IK Pass enabled.
                foreach (Component c in a.gameObject.GetComponents(typeof(MonoBehaviour)))
                    if (!c.destroyed && ((MonoBehaviour)c).enabled && ((MonoBehaviour)c).started) Engine.Call((MonoBehaviour)c, "OnAnimatorIK", 0, false);
            }
        }
    }
}
