// Stand-in for UnityEngine.Object: identity, lifetime (destroyed objects compare equal to null),
// Instantiate (deep clone of a GameObject tree with its components' field values), Destroy at the
// end of the frame, DontDestroyOnLoad and the FindObjectOfType lookups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string objName;

        public virtual string name { get { return objName ?? ""; } set { objName = value; } }
        public int GetInstanceID() { return id; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && destroyed); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

        static Object Clone(Object original, Vector3? pos, Quaternion? rot) {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) {
                // This is a shallow member copy, so reference fields stay shared with the
                // original, whereas Unity copies the serialized data into the new object.
                Object copy = (Object)original.MemberwiseCloneInternal();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = GameObject.CloneTree(go, pos, rot);
            if (original is Component) return clone.GetComponent(original.GetType());
            return clone;
        }
        internal object MemberwiseCloneInternal() {
            Object o = (Object)MemberwiseClone();
            typeof(Object).GetField("id", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, ++nextId);
            return o;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// The allowDestroyingAssets flag is ignored and any live object is marked destroyed at
        /// once, whereas Unity refuses to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) obj.DestroyNow(); }
        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).Cast<Object>().FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type) { return Find(type, false); }

        // Objects in the scene of the given type; with includeInactive also those on inactive objects.
        internal static Object[] Find(Type type, bool includeInactive) {
            var found = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects()) {
                if (!includeInactive && !go.activeInHierarchy) continue;
                // Asked for Object itself, this stub returns only GameObjects and none of their
                // components, whereas Unity's lookup of that type also returns components.
                if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(go); continue; }
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum Space { World, Self }
}
