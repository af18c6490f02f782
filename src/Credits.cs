/*
 * Holds a list of credit entries built from spreadsheet rows. LoadFromGoogle clears the list,
 * points the connector at the Credits worksheet and connects, and DoSomethingWithTheData appends
 * one Credit for each JSON row it is given. ExecuteInEditMode lets the component run in the editor
 * too.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class Credits : MonoBehaviour
{
	[Serializable]
	public class Credit
	{
		public string category = string.Empty;

		public string name = string.Empty;

		public string credit = string.Empty;

		public Credit()
		{
		}
	}

	public UnityDataConnector conn;

	public List<Credits.Credit> creditList = new List<Credit>();

	private static Credits _inst = null;

	public Credits()
	{
	}

	/// <summary>
	/// The instance is found once by a scene search and then cached; the setter lets another object
	/// register it directly.
	/// </summary>
	public static Credits Get
	{
		get
		{
			if (!Credits._inst)
			{
				Credits._inst = (UnityEngine.Object.FindObjectOfType(typeof(Credits)) as Credits);
			}
			return Credits._inst;
		}
		set
		{
			Credits._inst = value;
		}
	}

	public void DoSomethingWithTheData(JsonData[] ssObjects)
	{
		for (int i = 0; i < ssObjects.Length; i++)
		{
			Credits.Credit nc = new Credit();
			// A row without a Category, Name or Credit key keeps an empty string in that field.
			if (ssObjects[i].Keys.Contains("Category"))
			{
				nc.category = ssObjects[i]["Category"].ToString();
			}
			if (ssObjects[i].Keys.Contains("Name"))
			{
				nc.name = ssObjects[i]["Name"].ToString();
			}
			if (ssObjects[i].Keys.Contains("Credit"))
			{
				nc.credit = ssObjects[i]["Credit"].ToString();
			}
			this.creditList.Add(nc);
		}
	}

	public void LoadFromGoogle()
	{
		this.conn.worksheetName = "Credits";
		this.conn.spreadsheetId = "YOUR_SPREADSHEET_ID";
		// Clearing before connecting keeps rows from an earlier load from being appended a second
		// time.
		this.creditList.Clear();
		this.conn.Connect(base.gameObject);
	}
}
