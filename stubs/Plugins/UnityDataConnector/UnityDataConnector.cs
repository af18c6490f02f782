// Stand-in for UnityDataConnector, which fetched the rows of a Google spreadsheet's worksheet as
// JSON and handed them to a game object. Credits and Achievements set spreadsheetId and
// worksheetName ("Credits", "Achievements", "Stats") and call Connect(gameObject); the rows arrive
// at once, as a LitJson JsonData[], through SendMessage("DoSomethingWithTheData", rows).
//
// The rows are read from a local JSON file instead of the web: localFile, a path that is absolute
// or relative to Application.dataPath, or else the game's text resource of that name (without its
// extension) under src/Resources. It stands for the whole spreadsheet: one object whose members are
// the worksheets, each an array of rows, a row being an object of column name to cell value
// (spreadsheetId is kept but not used). The callers read these columns:
//   {
//     "Credits":      [ { "Category": "Programming", "Name": "Jane Doe", "Credit": "Lead programmer" } ],
//     "Achievements": [ { "Id": 1, "Name": "ACH_DECAP", "Statname": "ACH_DECAP",
//                         "Displayname": "Off With Their Heads", "Description": "Decapitate an enemy.",
//                         "Value": 0, "Maxvalue": 1 } ],
//     "Stats":        [ { "Name": "ACH_DECAP", "Value": 0 } ]
//   }
// "Id" must be a whole number; "Value" and "Maxvalue" may be numbers or numeric strings; a missing
// column leaves the caller's default. A missing file or worksheet gives no rows (and a warning).
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public class UnityDataConnector : MonoBehaviour {
    public string spreadsheetId = "";
    public string worksheetName = "";
    /// <summary>The local JSON file that stands for the spreadsheet.</summary>
    public string localFile = "Data/Spreadsheet.json";

    /// <summary>Sends the worksheet's rows to target's DoSomethingWithTheData.</summary>
    public void Connect(GameObject target) {
        JsonData[] rows = ReadRows();
        if (target) target.SendMessage("DoSomethingWithTheData", rows, SendMessageOptions.DontRequireReceiver);
    }

    JsonData[] ReadRows() {
        string text = ReadFile();
        if (text == null) {
            Debug.LogWarning("UnityDataConnector: no data file " + localFile);
            return new JsonData[0];
        }
        JsonData sheets;
        try { sheets = JsonMapper.ToObject(text); }
        catch (JsonException e) {
            Debug.LogWarning("UnityDataConnector: " + localFile + " is not valid JSON: " + e.Message);
            return new JsonData[0];
        }
        if (!sheets.IsObject || !sheets.Keys.Contains(worksheetName) || !sheets[worksheetName].IsArray) {
            Debug.LogWarning("UnityDataConnector: no worksheet " + worksheetName + " in " + localFile);
            return new JsonData[0];
        }
        var rows = new List<JsonData>();
        foreach (JsonData row in sheets[worksheetName]) if (row != null && row.IsObject) rows.Add(row);
        return rows.ToArray();
    }

    string ReadFile() {
        if (string.IsNullOrEmpty(localFile)) return null;
        string path = Path.IsPathRooted(localFile) ? localFile : Path.Combine(Application.dataPath, localFile);
        if (File.Exists(path)) return File.ReadAllText(path);
        TextAsset shipped = Resources.Load(Path.ChangeExtension(localFile, null).Replace('\\', '/'), typeof(TextAsset)) as TextAsset;
        return shipped != null && !string.IsNullOrEmpty(shipped.text) ? shipped.text : null;
    }
}
