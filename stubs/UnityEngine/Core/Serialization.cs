// Unity's serializer gives a scene component's serialized fields their defaults before Awake: an
// empty string, an empty list or array, and a new instance of a [Serializable] class, never null,
// also inside an instance of such a class that a field initializer made.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine {
    internal static class Serialization {
        internal static void ApplyDefaults(object target, int depth) {
            if (depth > 7) return;
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
                    Type ft = f.FieldType;
                    bool serializableClass = ft.IsClass && !ft.IsGenericType && ft.Assembly != typeof(object).Assembly && !ft.Assembly.GetName().Name.StartsWith("System") && !typeof(Object).IsAssignableFrom(ft) && ft.IsSerializable && !typeof(Delegate).IsAssignableFrom(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null;
                    object v = f.GetValue(target);
                    // A serializable class the script already created gets the defaults inside it too.
                    if (v != null) { if (serializableClass) ApplyDefaults(v, depth + 1); continue; }
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) v = Activator.CreateInstance(ft);
                    else if (serializableClass) {
                        v = Activator.CreateInstance(ft);
                        ApplyDefaults(v, depth + 1);
                    }
                    if (v != null) f.SetValue(target, v);
                }
        }
    }
}
