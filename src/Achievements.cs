/*
 * Holds achievement and stat records and keeps them in step with Steamworks. Rows passed to
 * DoSomethingWithTheData build the lists, Start pulls unlocked achievements and stat values from
 * Steam, and SetAchievement and SetStat update both the local record and Steam. Only the stat list
 * goes through Save and Load. The achs flag, set by LoadFromGoogle or LoadStats before connecting,
 * decides which list incoming rows fill.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using LitJson;

[System.Serializable]
public class Achievement
{
	#region Variables
	public int id;	
	public string name = string.Empty;
	public string displayname = string.Empty;
	public string description = string.Empty;
	public string statname = string.Empty;
	public float val;
	public float maxval;
	#endregion
}
#region Stats

[System.Serializable]
public class AchievementStat
{
	#region Variables
	public string name = string.Empty;
	public float val;
	/// <summary>
	/// Hashes of callers that have already added to this stat, so each caller adds its value only
	/// once; saved along with val.
	/// </summary>
	public List<int> hashlist = new List<int>();
	#endregion
}
#endregion

[ExecuteInEditMode()]
public class Achievements : MonoBehaviour {
	
	#region Variables

	// Achievement List
	public List<Achievement> achievementlist = new List<Achievement>();	
	public List<AchievementStat> achievementstatlist = new List<AchievementStat>();	

	public UnityDataConnector conn;
	private bool achs = true;
	#endregion

	#region Singleton
	static Achievements _inst = null;
	static public Achievements Get
	{
		get
		{
			// Unity's object test, so a missing or destroyed instance triggers a new scene search;
			// the result is still null if no Achievements exists.
			if (!_inst)
			{				
				_inst = FindObjectOfType(typeof(Achievements)) as Achievements;
			}
			
			return _inst;
		}
		set
		{
			_inst = value;
		}
	}
	#endregion
	// Use this for initialization
	void Start () {
		PopulateAchievements();
	}
	
	public void SetAchievement(string name)
	{
		Achievement ach = achievementlist.Find(o=>o.name == name);
		
		if (ach != null)
		{
			ach.val = 1.0f;
		}
		
		// Steam is told even when the name has no local record.
		if (Steamworks.SteamInterface != null)
		{
			Steamworks.SteamInterface.Stats.SetAchievement(name);		
		}
	}
	
	public void PopulateAchievements()
	{
		if (Steamworks.SteamInterface == null)
		{
			Debug.Log ("Could now find steamworks");
			return;
		}
		
		foreach(Achievement ach in achievementlist)
		{
			bool val = false;
			// Only unlocks are copied; an achievement that Steam reports as locked keeps whatever
			// local val it had.
			Steamworks.SteamInterface.Stats.GetAchievement(ach.name, out val);
			if (val)
				ach.val = 1.0f;
		}
		
		foreach(AchievementStat ach in achievementstatlist)
		{
			// Stat values are overwritten with Steam's, replacing anything loaded from disk.
			Steamworks.SteamInterface.Stats.GetStat(ach.name, out ach.val);
		}	
	}
	
	public void ClearAchievements()
	{

		// Without Steam nothing is cleared, including the files below.
		if (Steamworks.SteamInterface == null)
		{
			return;
		}
		
		foreach(Achievement ach in achievementlist)
		{
			if (ach != null)
			{
				Steamworks.SteamInterface.Stats.ClearAchievement(ach.name);	
			}
		}
		
		// Stats are zeroed on Steam only; local val and hashlist stay as they are.
		foreach(AchievementStat ach in achievementstatlist)
		{
			Steamworks.SteamInterface.Stats.SetStat(ach.name, 0);
		}	
		
		DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/");
		
		FileInfo[] info = dir.GetFiles("*.*", SearchOption.AllDirectories);
		Debug.Log( info.Length + "Files found");
		
		foreach(FileInfo f in info)
		{
			// Matches any file in any subfolder of the persistent data path whose name contains
			// .ach anywhere, not only as the extension.
			if (f.Name.Contains(".ach"))
			{
				f.Delete();
			}
		}
	}
	
	#region Stat management
	
	/// <summary>
	/// Unknown names read as 0.
	/// </summary>
	public float GetStat(string name)
	{
		AchievementStat o = achievementstatlist.Find(s=>s.name == name);		
	 	if (o != null)
			return o.val;	
		
		return 0.0f;
	}
	public void SetStat(string name, float value, int hash)
	{
		AchievementStat o = achievementstatlist.Find(s=>s.name == name);
		
		if (o != null)
		{
			// A repeat from the same hash is ignored: adding 1 from two different transforms gives
			// 2, but the same transform twice gives 1.
			if (o.hashlist.Contains(hash))
				return;

			Debug.Log("Adding Stat" + name + " with hash" + hash);
			o.val += value;
			o.hashlist.Add(hash);
			
			if (Steamworks.SteamInterface != null)
			{
				Steamworks.SteamInterface.Stats.SetStat(o.name, o.val);
			}
			
			// Each accepted change is saved at once; unknown names only reach the log below and
			// are not saved.
			MainGame.Get.GetComponent<SaveManager>().SaveAchievements();
			return;
		}
		else
		{
			Debug.Log("MISSING ACH " + name);
		}
		
	}
	#endregion
	
	public void DoSomethingWithTheData(JsonData[] ssObjects)
	{
        
        // Rows are appended; the Load methods empty the target list before connecting. A missing
        // key leaves that field at its default, while a Value or Maxvalue that float.Parse cannot
        // read throws.
        for(int i=0; i<ssObjects.Length; i++)
        {
            if (achs)
            {
	            Achievement ach = new Achievement();
	            
	            if (ssObjects[i].Keys.Contains("Id")) {
	                ach.id = (int)ssObjects[i]["Id"];	
	            }
	            if (ssObjects[i].Keys.Contains("Statname")) {
	                ach.statname = ssObjects[i]["Statname"].ToString();
	            }
	            if (ssObjects[i].Keys.Contains("Name")) {
	                ach.name = ssObjects[i]["Name"].ToString();
	            }
	            if (ssObjects[i].Keys.Contains("Displayname")) {
	                ach.displayname = ssObjects[i]["Displayname"].ToString();
	            }
	            if (ssObjects[i].Keys.Contains("Value")) {
	                ach.val = float.Parse(ssObjects[i]["Value"].ToString());
	            }
				if (ssObjects[i].Keys.Contains("Maxvalue")) {
	                ach.maxval = float.Parse(ssObjects[i]["Maxvalue"].ToString());
	            }
	            if (ssObjects[i].Keys.Contains("Description")) {
	                ach.description = ssObjects[i]["Description"].ToString();
	            }
	            
	            achievementlist.Add(ach);
			}
			else
			{	            
	            AchievementStat stat = new AchievementStat();

	            if (ssObjects[i].Keys.Contains("Name")) {
	                stat.name = ssObjects[i]["Name"].ToString();	
	            }
	            if (ssObjects[i].Keys.Contains("Value")) {
	                stat.val = float.Parse(ssObjects[i]["Value"].ToString());
	            }
	            
	            achievementstatlist.Add(stat);	
			}            
        }
        
    }
	
	#region Load/Save
	
	public void Load(BinaryFormatter formatter, Stream stream)
	{		
		if (stream.Length > 0)
		{
			// Only the stat list is restored, and it replaces the current one; an empty stream
			// leaves it untouched.
			achievementstatlist = (List<AchievementStat>)formatter.Deserialize(stream);	
		
			Debug.Log("Loaded Achievements List");				
		}
	}
	
	public void Save(BinaryFormatter formatter, Stream stream)
	{
		formatter.Serialize(stream, achievementstatlist);					
		Debug.Log("Saved Achievements List");					
	}
	#endregion

	public void LoadFromGoogle()
	{
		// Set before Connect so the returned rows are built as achievements rather than stats.
		achs =true;
		conn.worksheetName = "Achievements";	
		conn.spreadsheetId = "YOUR_SPREADSHEET_ID";
			achievementlist.Clear();
		conn.Connect(this.gameObject);
	}
	
	public void LoadStats()
	{
		achs =false;
		conn.worksheetName = "Stats";	
		conn.spreadsheetId = "YOUR_SPREADSHEET_ID";
			achievementstatlist.Clear();
		conn.Connect(this.gameObject);
	}
}
