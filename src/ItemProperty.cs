/*
 * Holds item properties and the results they trigger as plain serializable data, with each
 * ItemProperty owning a list of PropertyResult objects and each PropertyResult owning its own
 * ItemProperty. Both classes implement ISerializable through reflection. GetObjectData writes
 * every public field whose type passes a serializability check, and the serialization constructor
 * writes each entry back into the public field with the same name. The copy constructor duplicates
 * lists so items do not share list instances.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public class PropertyResult : ISerializable
{
    #region Variables
    public string name = "Result";
    [HideInInspector]
    public string function = string.Empty;
    [HideInInspector]
    public bool boolVal;
    [HideInInspector]
    public string objName = string.Empty;
    [HideInInspector]
    public string objDesc = string.Empty;
    [HideInInspector]
    public float floatVal;

    [HideInInspector]
    public int intVal01;
    [HideInInspector]
    public int intVal02;

    [HideInInspector]
    public Item.ItemType objType;
    [HideInInspector]
    public List<Transform> targetList = new List<Transform>();
    [HideInInspector]
    public Transform target;
    [HideInInspector]
    public Transform sTarget;
    [HideInInspector]
    public AnimationClip anim;
    [HideInInspector]
    public AudioClip clip;
    [HideInInspector]
    public MonoBehaviour script;
    [HideInInspector]
    public List<MonoBehaviour> scriptList = new List<MonoBehaviour>();
    [HideInInspector]
    public WaypointContainer WPLoop;

    [HideInInspector]
    public Texture2D texture01;
    [HideInInspector]
    public Texture2D texture02;

    public Item.ResultType type;
    public Item.PropertyType remType;

    // Physics
    [HideInInspector]
    public PhysicsSettings physics = new PhysicsSettings();
    #endregion

    #region Structs
    [Serializable]
    public class PhysicsSettings
    {
        public bool kinematic;
        [SerializeField]
        public Vec3 velocity = Vector3.zero;
        public float mass = -1;
        public RigidbodyConstraints constraits;
        public bool reverseConstraits;
        public RigidbodyInterpolation interpolate;
    }
    #endregion

    /// <summary>
    /// Each new result builds a fresh ItemProperty whose Results list starts empty, so constructing
    /// one does not recurse.
    /// </summary>
    public ItemProperty prop = new ItemProperty();

    public PropertyResult()
    {

    }

    // Serialization
    public PropertyResult(SerializationInfo info, StreamingContext ctxt)
    {
        // GetFields() returns only public instance fields, so private or static state is never
        // restored; an entry whose name matches no field is silently ignored.
        List<System.Reflection.FieldInfo> fields = this.GetType().GetFields().ToList<System.Reflection.FieldInfo>();

        foreach (SerializationEntry entry in info)
        {
            System.Reflection.FieldInfo field = fields.Find(o => o.Name == entry.Name);

            if (field != null)
                field.SetValue(this, entry.Value);
        }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        System.Reflection.FieldInfo[] fields = this.GetType().GetFields();

        foreach (System.Reflection.FieldInfo f in fields)
        {
            // Example: a string field is serializable and not generic, so it is written; a
            // List<PropertyResult> field is generic and PropertyResult is marked Serializable, so
            // it is written too. A non-generic field whose type is not serializable is skipped and
            // keeps its default value after deserialization.
            if (f.FieldType.IsSerializable && !f.FieldType.IsGenericType)
            {
                info.AddValue(f.Name, f.GetValue(this));
            }
            else if (f.FieldType.IsGenericType)
            {
                // Only the first generic argument is checked, so a type with several arguments is
                // judged by its first one alone.
                if (f.FieldType.GetGenericArguments()[0] != null && f.FieldType.GetGenericArguments()[0].IsSerializable)
                    info.AddValue(f.Name, f.GetValue(this));
            }
        }
    }
}

[Serializable]
public class ItemProperty : ISerializable
{
    public string name = "Property";
    public System.Collections.Generic.List<Transform> transforms = new List<Transform>();
    public Transform transform;
    public Transform swapTarget;

    public Item.PropertyType type;
    public float value01;
    public bool value02;
    public int int01;

    public System.Collections.Generic.List<PropertyResult> Results = new System.Collections.Generic.List<PropertyResult>();
    public bool done;

    public Texture2D specialIcon;

    #region Constructors
    public ItemProperty()
    {

    }

    /// <summary>
    /// Copies another ItemProperty into a new one to prevent same references in items.
    /// </summary>
    /// <param name="prop"></param>
    public ItemProperty(ItemProperty prop)
    {
        if (prop != null)
        {
            name = prop.name;
            transform = prop.transform;
            transforms = new List<Transform>(prop.transforms);
            swapTarget = prop.swapTarget;
            type = prop.type;
            value01 = prop.value01;
            value02 = prop.value02;
            int01 = prop.int01;
            // The list is shallow, so editing a result through this copy also changes it in the
            // original.
            Results = new List<PropertyResult>(prop.Results);
            done = prop.done;
            specialIcon = prop.specialIcon;
        }
    }

    /// <summary>
    /// Constructor for serialization.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="ctxt"></param>
    public ItemProperty(SerializationInfo info, StreamingContext ctxt)
    {
        // This works the same way as the PropertyResult constructor: entries are matched to public
        // fields by name, and any unmatched name is dropped.
        List<System.Reflection.FieldInfo> fields = this.GetType().GetFields().ToList<System.Reflection.FieldInfo>();

        foreach (SerializationEntry entry in info)
        {
            System.Reflection.FieldInfo field = fields.Find(o => o.Name == entry.Name);
            
            if (field != null)
                field.SetValue(this, entry.Value);
        }
        
    }

    /// <summary>
    /// Serialization necessary DON'T DELETE OR CHANGE!
    /// </summary>
    /// <param name="info"></param>
    /// <param name="ctxt"></param>
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        // Renaming or retyping a public field changes the entry names written here, and older data
        // under the old name will then no longer be restored.
        System.Reflection.FieldInfo[] fields = this.GetType().GetFields();

        foreach (System.Reflection.FieldInfo f in fields)
        {
            if (f.FieldType.IsSerializable && !f.FieldType.IsGenericType)
            {
                info.AddValue(f.Name, f.GetValue(this));
            }
            else if (f.FieldType.IsGenericType)
            {
                if (f.FieldType.GetGenericArguments()[0] != null && f.FieldType.GetGenericArguments()[0].IsSerializable)
                    info.AddValue(f.Name, f.GetValue(this));
            }
        }
    }
    #endregion
}
