/*
 * Holds one skill's id, level, enabled flag and slot, and serializes it by reflection.
 * GetObjectData stores every public field under its own name, and the deserializing constructor
 * copies each stored entry back into the public field with the same name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization;
using System.Linq;
using System.Reflection;

[Serializable]
public class SkillInfo : ISerializable
{
    public bool enabled;
    /// <summary>
    /// id, level and slotted stay at -1 when the stored data has no entry for them.
    /// </summary>
    public int id = -1;
    public int level = -1;    
    public int slotted = -1;
    public SkillInfo(int _id, int _lvl, bool _enabled, int _slot)
    {
        id = _id;
        level = _lvl;
        enabled = _enabled;
        slotted = _slot;
    }
    public SkillInfo (SerializationInfo info, StreamingContext ctxt)
    {
        List<FieldInfo> fields = GetType().GetFields().ToList();

        foreach (SerializationEntry entry in info)
        {
            // An entry with no matching public field is skipped, so data with extra names still
            // loads.
            FieldInfo field = fields.Find(o => o.Name == entry.Name);
            if (field != null)
                field.SetValue(this, entry.Value);
        }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        FieldInfo[] fields = GetType().GetFields();

        foreach (FieldInfo field in fields)
            info.AddValue(field.Name, field.GetValue(this));
    }   
}
