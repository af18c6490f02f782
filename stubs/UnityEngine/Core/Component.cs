// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the component's owner, the
// lookups that forward to it, enabled, and the per-behaviour lifecycle state that Engine drives.
using System;
using System.Collections;

namespace UnityEngine {
    public partial class Component : Object {
        GameObject owner;
        internal void Attach(GameObject go) { owner = go; }
        internal virtual void ResetRuntimeState() { }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner == null ? null : owner.transform; } }
        public override string name { get { return owner == null ? base.name : owner.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(string type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName) { owner.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { owner.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { owner.SendMessageUpwards(methodName, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }

        internal override void DestroyNow() {
            // Destroying a Transform is ignored here with no message, whereas Unity refuses it and
            // logs an error telling to destroy the GameObject instead.
            if (destroyed || this is Transform) return;
            DestroyComponent(owner != null && owner.activeInHierarchy);
            if (owner != null) owner.components.Remove(this);
        }
        internal virtual void DestroyComponent(bool wasActive) { destroyed = true; }
    }

    public partial class Behaviour : Component {
        bool enabledFlag = true;
        internal bool awoken, started, enableCalled;
        public bool enabled {
            get { return enabledFlag; }
            set {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (gameObject == null || !gameObject.activeInHierarchy || gameObject.isAsset) return;
                if (value) { EnsureAwake(); CallEnable(); } else if (awoken) CallDisable();
            }
        }
        internal override void ResetRuntimeState() { awoken = started = enableCalled = false; }

        internal void EnsureAwake() {
            if (awoken) return;
            awoken = true;
            if (this is MonoBehaviour) Engine.Call((MonoBehaviour)this, "Awake", null, false);
            Engine.Track(this);
        }
        internal virtual void CallEnable() { if (enableCalled) return; enableCalled = true; if (this is MonoBehaviour) Engine.Call((MonoBehaviour)this, "OnEnable", null, false); }
        internal void CallDisable() { if (!enableCalled) return; enableCalled = false; if (this is MonoBehaviour) Engine.Call((MonoBehaviour)this, "OnDisable", null, false); }

        internal override void DestroyComponent(bool wasActive) {
            if (destroyed) return;
            if (wasActive && enabledFlag && awoken) CallDisable();
            if (awoken && this is MonoBehaviour) Engine.Call((MonoBehaviour)this, "OnDestroy", null, false);
            if (this is MonoBehaviour) Engine.StopRoutines((MonoBehaviour)this);
            destroyed = true;
            Engine.Untrack(this);
        }
    }

    public partial class MonoBehaviour : Behaviour {

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value) {
            object r = Engine.Invoke(this, methodName, value);
            return r is IEnumerator ? Engine.StartRoutine(this, (IEnumerator)r, methodName) : null;
        }
        public void StopCoroutine(string methodName) { Engine.StopRoutine(this, methodName); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopRoutine(this, routine); }
        public void StopAllCoroutines() { Engine.StopRoutines(this); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction {
        internal IEnumerator routine;
        internal string methodName;
        internal MonoBehaviour owner;
        internal object waitingFor;
        internal float resumeAt;
        internal bool done;
        internal int resumeFrame;
    }
    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction {
        internal float progressValue;
        internal bool doneFlag;
        public bool isDone { get { return doneFlag; } }
        public float progress { get { return progressValue; } }
    }

    /// <summary>
    /// This stub takes only one required type per attribute; Unity's RequireComponent also has
    /// constructors for two or three types, kept in m_Type1 and m_Type2.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
