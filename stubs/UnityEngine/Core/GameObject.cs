// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable), tags and
// layers, component lookups, SendMessage/BroadcastMessage by method name, and tree cloning for
// Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public sealed partial class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        Transform trans;
        bool activeSelfFlag = true;
        internal bool keepOnLoad;
        internal bool isAsset;
        public int layer;
        public bool isStatic;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset) {
            this.name = name;
            isAsset = asset;
            trans = new Transform();
            trans.Attach(this);
            components.Add(trans);
            if (!asset) Engine.Register(this);
        }

        public Transform transform { get { return trans; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any tag string can be set, compared or searched for here, because this stub has no list
        /// of defined tags. Unity throws when an undefined tag is set, and reports an error when
        /// CompareTag or FindGameObjectsWithTag is given one.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = value; } }
        public bool CompareTag(string t) { return tagName == t; }

        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy { get { return !destroyed && activeSelfFlag && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (was != now) ActivationChanged(now);
        }

        // Runs Awake/OnEnable (or OnDisable) through this object and its children whose
        // activeInHierarchy changed.
        internal void ActivationChanged(bool now) {
            if (isAsset) return;
            foreach (Component c in components.ToArray()) {
                Behaviour b = c as Behaviour;
                if (b == null) continue;
                if (now) { b.EnsureAwake(); if (b.enabled && !b.destroyed) b.CallEnable(); }
                else if (b.enabled && b.awoken) b.CallDisable();
            }
            if (!now) Engine.StopRoutines(this);
            foreach (Transform child in trans.children.ToArray())
                if (child.gameObject.activeSelfFlag) child.gameObject.ActivationChanged(now);
        }

        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type, true);
            if (c is MonoBehaviour) Serialization.ApplyDefaults(c, 0);
            c.Attach(this);
            components.Add(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            Behaviour b = c as Behaviour;
            if (b != null && activeInHierarchy && !isAsset) { b.EnsureAwake(); if (b.enabled && !b.destroyed) b.CallEnable(); }
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { Type t = Engine.FindType(type); return t == null ? null : GetComponent(t); }
        public Component[] GetComponents(Type type) { return Typed(components.Where(c => type.IsInstanceOfType(c) && !c.destroyed), type); }
        public T[] GetComponents<T>() { return (T[])(object)GetComponents(typeof(T)); }

        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
            var list = new List<Component>();
            Collect(this, type, includeInactive, list);
            return Typed(list, type);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return (T[])(object)GetComponentsInChildren(typeof(T), includeInactive); }
        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list) {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
            foreach (Transform child in go.trans.children) Collect(child.gameObject, type, includeInactive, list);
        }

        /// <summary>
        /// Inactive parents and the object itself are searched as well, whereas Unity's
        /// GetComponentInParent without includeInactive returns components from active GameObjects
        /// only.
        /// </summary>
        public Component GetComponentInParent(Type type) {
            for (Transform t = trans; t != null; t = t.parent) { Component c = t.gameObject.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        internal static Component[] Typed(IEnumerable<Component> items, Type type) {
            Component[] src = items.ToArray();
            if (!typeof(Component).IsAssignableFrom(type)) type = typeof(Component);
            Array arr = Array.CreateInstance(type, src.Length);
            Array.Copy(src, arr, src.Length);
            return (Component[])arr;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        /// <summary>
        /// The message goes to each MonoBehaviour whether or not the object is active; Unity sends
        /// no message to an inactive object.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) received |= Engine.Call((MonoBehaviour)c, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) {
            // options is ignored and every level is sent DontRequireReceiver, so nothing is logged
            // when no receiver exists; Unity logs an error in that case under RequireReceiver.
            for (Transform t = trans; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
            if (!activeInHierarchy) return;
            // No level requires a receiver, and options is only passed down to the children, so a
            // broadcast that nobody receives logs nothing, unlike Unity under RequireReceiver.
            SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in trans.children.ToArray()) child.gameObject.BroadcastMessage(methodName, value, options);
        }

        public static GameObject Find(string name) {
            if (name.Contains("/")) {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                GameObject root = Engine.SceneObjects().FirstOrDefault(g => g.trans.parent == null && g.name == parts[0] && g.activeInHierarchy);
                Transform t = root == null ? null : root.trans.Find(parts[1]);
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.SceneObjects().Where(g => g.tagName == tag && g.activeInHierarchy).ToArray(); }

        internal override void DestroyNow() {
            if (destroyed) return;
            foreach (Transform child in trans.children.ToArray()) child.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (Component c in components.ToArray()) c.DestroyComponent(wasActive);
            if (trans.parent != null) trans.SetParent(null, true);
            destroyed = true;
            Engine.Unregister(this);
        }

        // Instantiate: copies the tree, every component and its field values; references that point
        // inside the copied tree are pointed at their copies, as Unity does.
        internal static GameObject CloneTree(GameObject original, Vector3? pos, Quaternion? rot) {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObjects(original, null, map);
            foreach (var pair in map) if (pair.Value is Component && !(pair.Value is Transform)) Remap((Component)pair.Value, map);
            copy.name = original.name + "(Clone)";
            if (pos.HasValue) copy.trans.localPosition = pos.Value;
            if (rot.HasValue) copy.trans.localRotation = rot.Value;
            if (copy.activeSelfFlag) copy.ActivationChanged(true);
            return copy;
        }
        static GameObject CopyObjects(GameObject src, Transform parent, Dictionary<Object, Object> map) {
            GameObject go = new GameObject(src.name, false);
            go.activeSelfFlag = false;
            go.layer = src.layer; go.tagName = src.tagName; go.isStatic = src.isStatic;
            map[src] = go; map[src.trans] = go.trans;
            go.trans.CopyLocal(src.trans);
            if (parent != null) go.trans.SetParentRaw(parent);
            foreach (Component c in src.components) {
                if (c is Transform || c.destroyed) continue;
                Component nc = (Component)c.MemberwiseCloneInternal();
                nc.Attach(go);
                nc.ResetRuntimeState();
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.trans.children) CopyObjects(child.gameObject, go.trans, map);
            go.activeSelfFlag = src.activeSelfFlag;
            return go;
        }
        static void Remap(Component c, Dictionary<Object, Object> map) {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    // All other fields are remapped, private and non-serialized ones included,
                    // whereas Unity's Instantiate carries over only serialized fields.
                    if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                    object v = f.GetValue(c);
                    Object o = v as Object;
                    if (!ReferenceEquals(o, null) && map.TryGetValue(o, out Object mapped)) { f.SetValue(c, mapped); continue; }
                    // Only Object references held directly in a field, an array or a List<T> are
                    // pointed at their copies. References held inside other values, such as
                    // instances of plain classes, are left as they are, whereas Unity also remaps
                    // references inside serializable classes.
                    if (v is System.Collections.IList && !(v is Array && ((Array)v).Rank > 1) && f.FieldType.IsArray) {
                        Array a = (Array)((Array)v).Clone();
                        for (int i = 0; i < a.Length; i++) if (a.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) a.SetValue(m, i);
                        f.SetValue(c, a);
                    } else if (v != null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) {
                        var list = (System.Collections.IList)Activator.CreateInstance(f.FieldType, v);
                        for (int i = 0; i < list.Count; i++) if (list[i] is Object e && map.TryGetValue(e, out Object m)) list[i] = m;
                        f.SetValue(c, list);
                    }
                }
        }
    }
}
