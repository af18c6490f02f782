/*
 * Two serializable settings types: TriggerData saves each public field by name and restores
 * matching ones in its deserialization constructor, while IniOptions holds a resolution and
 * fullscreen flag that SetOptions applies to the screen.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Linq;

[Serializable]
public class TriggerData
	:ISerializable
{
	/// <summary>
	/// Reflection based generic serialization 
	/// This version will serialize variabes only
	/// </summary>
	public int ID;
	public bool used;
	public bool active;

	public TriggerData()
	{}

	public TriggerData(SerializationInfo info, StreamingContext ctxt)
	{
		var fields = GetType().GetFields().ToList();
		foreach(SerializationEntry entry in info)
		{
			// Entries with no same-named public field are skipped, so stale data loads without
			// error.
			FieldInfo info_elem = fields.Find(o => o.Name == entry.Name);
			if(info_elem!=null)
				info_elem.SetValue(this,entry.Value);
		}
	}
	
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		// Only public fields are written; properties are not.
		FieldInfo[] variables = this.GetType().GetFields();
		foreach(FieldInfo var_elem in variables)
			info.AddValue(var_elem.Name,var_elem.GetValue(this));
	}
}

[Serializable]
public class IniOptions
{
	public IniOptions(){}
	public int resolutionx, resolutiony;
	public bool fullscreen;
	public void SetOptions()
	{
		// Applies whatever values were loaded.
		Screen.SetResolution(resolutionx,resolutiony,fullscreen);
		Debug.Log("Setting up resolution from ini file: Resolution:"+resolutionx+"x"+resolutiony+" Fullscreen:"+fullscreen);
	}
}
