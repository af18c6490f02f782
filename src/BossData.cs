/*
 * Serializes a boss's flag, state, id and its x, y, z and qx to qw floats by reflection: each
 * public instance field is written under its own name, and loading copies every stored entry back
 * into the same-named field.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Reflection;
using System.Runtime.Serialization;

[Serializable]
public class BossData : ISerializable {
	
	/* Boss Data */
	public bool Enabled = false;
	public int myState = 0;
	public int id = 0;
	public float x = 0;
	public float y = 0;
	public float z = 0;
	public float qx = 0;
	public float qy = 0;
	public float qz = 0;
	public float qw = 0;
	
	public BossData() {
	}
	
	public BossData(SerializationInfo info, StreamingContext ctxt) {

    	List<FieldInfo> fields = GetType().GetFields().ToList();
		
		foreach(SerializationEntry entry in info) {
			
			FieldInfo field = fields.Find(o => o.Name == entry.Name);
			// Stored names with no matching field are skipped rather than failing the load.
			if (field == null) continue;
			
			field.SetValue(this, entry.Value);
		}
  }

  public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
  {
    	FieldInfo[] fields = GetType().GetFields();
		
		foreach(FieldInfo field in fields) {
			info.AddValue(field.Name, field.GetValue(this));
		}
  }
}
