// Stand-in for the legacy animation system: Animation, AnimationState, AnimationClip. No pose is sampled; a playing state's time runs on Time.time times its speed, and stops (and rewinds) at its clip's end.
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class AnimationClip : Object {
        // Missing art: a blank clip lasts one second. The length is settable so that the start and
        // the tests can stand in for a clip of known length.
        public float length { get; set; } = 1f;
    }

    public sealed class AnimationState {
        readonly AnimationClip stateClip;
        readonly string stateName;
        bool playing;
        float timeValue, syncedAt, speedValue = 1f;

        internal AnimationState(AnimationClip clip, string name) {
            stateClip = clip; stateName = name;
        }

        internal AnimationClip clip { get { return stateClip; } }
        internal string name { get { return stateName; } }
        internal bool playingNow { get { Sync(); return playing; } }
        public float length { get { return stateClip.length; } }
        public float speed { get { return speedValue; } set { Sync(); speedValue = value; } }
        public float time { get { Sync(); return timeValue; } set { Sync(); timeValue = value; } }

        internal void Sync() {
            float now = Time.time;
            float elapsed = now - syncedAt;
            syncedAt = now;
            if (!playing || elapsed <= 0f) return;
            timeValue += elapsed * speedValue;
            float len = length;
            bool pastEnd = speedValue >= 0f ? timeValue >= len : timeValue <= 0f;
            if (!pastEnd) return;
            playing = false;
            timeValue = 0f;
        }
        internal void Start() { Sync(); playing = true; }
        internal void Halt() { Sync(); playing = false; timeValue = 0f; }
    }

    public sealed class Animation : Behaviour {
        List<AnimationState> states = new List<AnimationState>();
        AnimationClip defaultClip;
        public bool playAutomatically = true;

        public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; } }

        // A copy made by Instantiate gets states of its own, stopped.
        internal override void ResetRuntimeState() {
            base.ResetRuntimeState();
            states = states.ConvertAll(s => new AnimationState(s.clip, s.name));
        }

        // The default clip has a state of its own name once it is set, as in Unity.
        List<AnimationState> States {
            get {
                if (defaultClip != null && !states.Exists(s => s.name == defaultClip.name)) states.Add(new AnimationState(defaultClip, defaultClip.name));
                return states;
            }
        }

        public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }

        public void AddClip(AnimationClip clip, string newName) {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState(clip, newName));
        }
        public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }

        public bool Play() { return defaultClip != null && Play(defaultClip.name); }
        public bool Play(string animation) {
            AnimationState target = this[animation];
            if (target == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState s in States) if (s != target) s.Halt();
            target.Start();
            return true;
        }

        public void Stop() { foreach (AnimationState s in States) s.Halt(); }

        public bool isPlaying { get { return States.Exists(s => s.playingNow); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playingNow; }
    }
}
