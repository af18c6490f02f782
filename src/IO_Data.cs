/*
 * Holds the save-game records and the binder that reads them back under binary serialization. Each
 * ISerializable class writes every public field under its own name in GetObjectData, and its
 * deserialization constructor copies back only the stored entries whose names match a current
 * public field. Stored entries with no matching field are skipped, and fields absent from the
 * stored data keep their initializer values. VersionDeserializationBinder resolves stored type
 * names against the running assembly, so data written by another build of that assembly still maps
 * onto these classes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

public sealed class VersionDeserializationBinder : SerializationBinder
{
	/// <summary>
	/// Discards the incoming assembly name and uses the executing assembly's full name instead, so
	/// only the type name has to match. For example, a type stored with an older assembly version
	/// resolves to the same-named type here. Type.GetType returns null when no such type exists,
	/// and returning null lets the formatter fall back to its own lookup; the same happens when
	/// either name is null or empty.
	/// </summary>
	public override Type BindToType( string assemblyName, string typeName )
	{
		if ( !string.IsNullOrEmpty( assemblyName ) && !string.IsNullOrEmpty( typeName ) )
		{
			Type typeToDeserialize = null;

			assemblyName		= Assembly.GetExecutingAssembly().FullName;

			typeToDeserialize	= Type.GetType( String.Format( "{0}, {1}", typeName, assemblyName ) );

			return typeToDeserialize;
		}

		return null;
	}
}

#region DATA_STRUCTS
[Serializable]
public class OptionsData : ISerializable
{
	// MISC
	public string name = "NULL";
	public string level = "NULL";
	public string LastSave = "NULL";
	public bool m_invert;
	public float m_sensetivity = 0.5f;
	public float a_musicvolume = 0.5f;
	public float a_sfxvolume = 0.5f;
	public float a_voicevolume = 0.5f;
	public float a_videovolume = 1f;
	public bool a_subtitles = true;
	public float g_brightness	= 1;
	public float g_fov			= 75;
	public int g_textQuality	= 2;
	public int g_shadowQuality	= 2;
	public int g_texturefiltering = 2;
	public int g_reflectionQuality = 2;
	public int g_antialising	= 2;
	public bool g_ssao			= true;
	public bool g_fxaa			= true;
	public bool g_lightshafts	= true;
	public bool g_ambientobscurance = true;
	/// <summary>
	/// Stored as an int, not a width and height.
	/// </summary>
	public int g_resolution	= 4;
	public bool g_fullscreen	= true;
	public int e_bloodlimit = 1;
	public GraphicQuality g_quality = GraphicQuality.High;

	public int totalDeaths;
	public int totalTimesBusted;
	public int totalTimesSuspected;
	public int totalTimesPaniced;
	public int totalTimesMadness;
	public float totalTimeInSeconds;
	public int totalLifelinesUsed;
	public int totalSymbolsTurned;
	public int totalItemsCombined;
	public int totalLevelUps;
	public int totalSecrets;
	public int totalBonusKills;

	public int tutorialprogress;

	/// <summary>
	/// Serialized as one field value, so InputData must itself be serializable or saving the whole
	/// object fails.
	/// </summary>
	public InputData inputdata = new InputData();

	public OptionsData()
	{

	}

	/// <summary>
	/// Walks the stored name/value pairs and looks each name up in this type's public fields with a
	/// linear Find. A stored "g_fov" of 90 overwrites the initializer's 75, and a stored name that
	/// no longer exists is ignored. A value whose runtime type cannot be assigned to the field
	/// makes SetValue throw, so renaming a field or changing its type breaks loading of old saves.
	/// </summary>
	public OptionsData(SerializationInfo info, StreamingContext ctxt)
	{
		List<FieldInfo> fields = this.GetType().GetFields().ToList();

		foreach(var a in info)
		{
			var field = fields.Find(o => o.Name == a.Name);

			if(field != null)
				field.SetValue(this, a.Value);
		}
	}

	/// <summary>
	/// Writes each public field under its field name, which is the key the constructor above
	/// matches on. A field added later is therefore saved automatically.
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		var thisType = this.GetType();

		var theseFields = thisType.GetFields();

		foreach (var field in theseFields)
			info.AddValue(field.Name, field.GetValue(this));
	}
}
#endregion

[Serializable]
public class ItemData : ISerializable
{
	#region VARIABLES
	public string goname = "NULL";
	
	public int id;

	public string desc = string.Empty;

	public bool hasParent;

	public int combid;
	public string combname = string.Empty;
	public bool isChild;
	public bool harmless;
	public int clipAmt;
	public string name = "NULL";
	public float partTime;
	public float curTime;
	public bool empty;
	public bool leaking;
	public bool playing;
	public float clipTime;
	public float clipSpeed;

	public bool marked;
	public bool attached;
	public bool locked;
	public bool used;
	/// <summary>
	/// Starts at -1, which a loaded value replaces only when the save stores this field.
	/// </summary>
	public int itemLayer = -1;
	public bool comInst = false;

	public Item.ItemType type;
	public float x,
		  y,
		  z,
		  qx,
		  qy,
		  qz,
		  qw,
		  velx,
		  vely,
		  velz,
		  avelx,
		  avely,
		  avelz;
	public RigidbodyConstraints constr;

	/// <summary>
	/// Null until assigned. A stored null also stays null after loading, so readers must check
	/// before use.
	/// </summary>
	public List<ItemProperty> Props = null;

	/// <summary>
	/// Created lazily by AddRef, so an item that never registered a reference saves and loads as
	/// null.
	/// </summary>
	public List<SerialData> vars = null;


	public string clipName = string.Empty;

	public bool clipFwd = true;

	public ItemStates states;

	#endregion

	#region SERIALIZATION

	public ItemData()
	{

	}
	
	/// <summary>
	/// Uses the same name-matching copy as OptionsData.
	/// </summary>
	public ItemData(SerializationInfo info, StreamingContext ctxt)
	{
		List<FieldInfo> fields = this.GetType().GetFields().ToList();

		foreach (var a in info)
		{
			var field = fields.Find(o => o.Name == a.Name);
			
			if (field != null)
				field.SetValue(this, a.Value);
		}
	}

	/// <summary>
	/// True only when every bit of state is set. A combined mask of two flags needs both, and an
	/// empty mask always returns true.
	/// </summary>
	public bool HasState(ItemStates state) { return (states & state) == state; }

	public void SetState(ItemStates state) { states |= state; }

	/// <summary>
	/// Clears only the given bits. Bits that are already clear stay unchanged.
	/// </summary>
	public void RemState(ItemStates state)
	{
		states &= ~state;
	}

	/// <summary>
	/// Appends a new entry on every call, even for identical arguments, so duplicates accumulate in
	/// vars.
	/// </summary>
	public void AddRef(string var, Type field, Type declarer, int index, int subindex, int owner, string name, bool enab, bool child, int ri)
	{
		if(vars == null)
			vars = new List<SerialData>();

		var sdata = new SerialData(var, field, declarer, index, subindex, owner, name, enab, child, ri);

		vars.Add(sdata);
	}

	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		var thisType = this.GetType();

		var theseFields = thisType.GetFields();

		foreach (var field in theseFields)
			info.AddValue(field.Name, field.GetValue(this));
	}

	#endregion

	[Serializable]
	public struct SerialData
	{
		public string Param;
		/// <summary>
		/// Holds a System.Type, so loading this entry depends on the binder above resolving the
		/// type by name.
		/// </summary>
		public Type Typee;

		public Type Decl;
		public int Index;
		public int Subidx;

		public int OwnerID;
		public string Name;
		public bool child;
		public int resIndex;

		public bool Enabled;
		
		
		public SerialData(string var, Type t, Type d, int idx, int sidx, int owner, string name, bool enabled, bool c, int ri)
		{
			Param	= var;
			Typee	= t;
			Decl	= d;
			Index	= idx;
			Subidx	= sidx;
			OwnerID = owner;
			Name	= name;
			Enabled = enabled;
			child = c;
			resIndex = ri;
		}
	}
}
[Serializable]
public class EData : ISerializable
{
	public string WPContainer = "NULL";

	public int ID;
	
	public int suspicion;
	public int panic;
	
	public int CurWP;
	public float x;
	public float y;
	public float z;
	public float qx;
	public float qy;
	public float qz;
	public float qw;
	
	/// <summary>
	/// Overwritten on load only if the save contains a State entry.
	/// </summary>
	public EnemyScript.State State = EnemyScript.State.Normal;

	/// <summary>
	/// A loaded list replaces this empty instance outright. A stored null leaves the field null.
	/// </summary>
	public List<InvItem> InvItems = new List<InvItem>();
	
	public EnemyScript.MaterialType mat;

	/// <summary>
	/// Null unless filled before saving.
	/// </summary>
	public RigidData[] RigidParts = null;



	public EData()
	{

	}

	/// <summary>
	/// Rebuilds the enemy record with the same name-matching copy, including the nested InvItem and
	/// RigidData values.
	/// </summary>
	public EData(SerializationInfo info, StreamingContext ctxt)
	{
		List<FieldInfo> fields = this.GetType().GetFields().ToList();

		foreach (var a in info)
		{
			var field = fields.Find(o => o.Name == a.Name);

			if (field != null)
				field.SetValue(this, a.Value);
		}
	}


	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		var thisType	= this.GetType();

		var theseFields = thisType.GetFields();

		foreach (var field in theseFields)
			info.AddValue(field.Name, field.GetValue(this));
	}

	[Serializable]
	public struct InvItem
	{
		public string goname;
		public int ID;

		public InvItem(string name, int id)
		{
			ID = id;
			goname = name;
		}
	}

	[Serializable]
	public struct RigidData
	{
		public string Name;
		public bool stuckTo;
		public bool kine;
		public float x, y, z, qx, qy, qz, qw;

		public bool sleeping;
	}
}

[Serializable]
public class PlayerData : ISerializable
{
	public bool exit = false;
	public int Exp;
	public int LifeLines;
	public float Health;
	public float Mana;
	public bool FoundCycle;
	public float x, y, z, qx, qy, qz, qw;

	public Player.CLOTHES cloth = Player.CLOTHES.MENTAL;

	public PlayerData()
	{

	}

	/// <summary>
	/// Fills fields by name as the other records do. A save made before a field existed leaves that
	/// field at its initializer, such as cloth.
	/// </summary>
	public PlayerData(SerializationInfo info, StreamingContext ctxt)
	{
		List<FieldInfo> fields = this.GetType().GetFields().ToList();

		foreach (var a in info)
		{
			var field = fields.Find(o => o.Name == a.Name);

			if (field != null)
				field.SetValue(this, a.Value);
		}
	}

	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		var thisType = this.GetType();

		var theseFields = thisType.GetFields(); 

		foreach (var field in theseFields)
			info.AddValue(field.Name, field.GetValue(this));
	}
}


[Serializable]
public class MissData
{
	[Serializable]
	public struct MainM
	{
		public bool	   active;
		public bool	   done;

		public SubM[] subs;

		/// <summary>
		/// Allocates count SubM slots, each starting inactive and not done. A count of zero gives
		/// an empty array, and a negative count throws when the array is created.
		/// </summary>
		public MainM(bool act, bool dne, int count)
		{
			active	= act;
			done	= dne;
			subs	= new SubM[count];
		}
	}

	[Serializable]
	public struct SubM
	{
		public bool   active;
		public bool   done;

		public SubM(bool act, bool dne)
		{
			active = act;
			done = dne;
		}
	}

	public List<MainM> Missions = new List<MainM>();

	public MissData()
	{

	}
}

[Serializable]
public class LevelLoggerData : ISerializable
{
	public int curLevel;

	public int deaths;
	public int timesBusted;
	public int timesSuspected;
	public int timesPaniced;
	public int timesMadness;
	public float timeInSeconds;
	public int lifelinesUsed;
	public int symbolsTurned;
	public int itemsCombined;
	public int levelUps;
	public int secrets;
	public int bonusKills;

	public int score;
	
	public LevelLoggerData()
	{

	}

	/// <summary>
	/// Copies stored per-level counters back by field name.
	/// </summary>
	public LevelLoggerData(SerializationInfo info, StreamingContext ctxt)
	{
		var fields = this.GetType().GetFields().ToList();

		foreach(var a in info)
		{
			var found = fields.Find(o => o.Name == a.Name);

			if(found != null)
			{
				found.SetValue(this, a.Value);
			}
		}
	}

	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		var fields = this.GetType().GetFields();

		foreach(var field in fields)
			info.AddValue(field.Name, field.GetValue(this));
	}
}

[Serializable]
public class SaveIDData : ISerializable
{
	/// <summary>
	/// Starts at -1 so an unassigned record can be told apart from ID 0.
	/// </summary>
	public int ID = -1;
	public bool HasParent;

	public bool Enabled;

	public float x, y, z, qx, qy, qz, qw;

	public SaveIDData()
	{

	}

	/// <summary>
	/// Loads through the same name lookup, so only the ID, flags and pose values found in the save
	/// are restored.
	/// </summary>
	public SaveIDData(SerializationInfo info, StreamingContext ctxt)
	{
		var fields = this.GetType().GetFields().ToList();

		foreach (var a in info)
		{
			var found = fields.Find(o => o.Name == a.Name);

			if (found != null)
			{
				found.SetValue(this, a.Value);
			}
		}
	}

	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		var fields = this.GetType().GetFields();

		foreach (var field in fields)
			info.AddValue(field.Name, field.GetValue(this));
	}
}
