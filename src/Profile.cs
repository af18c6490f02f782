/*
 * Saves and loads a profile's OptionsData with a BinaryFormatter; Save refreshes the name, and
 * outside the Menu scene also the level and input data, before serializing, while Load applies
 * them only to named profiles.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

[Serializable]
public class Profile
{
    public bool created;
    public string name = "New Profile";
    public Options options = new Options();
    public OptionsData data = new OptionsData();
    public bool newProf = true;

    public void Save(BinaryFormatter formatter, Stream stream)
    {
        data.name = name;

        if(Application.loadedLevelName != "Menu")
        {
            data.level = Application.loadedLevelName;

            MainGame.Get.input.Save(data.inputdata);
        }
       
        formatter.Serialize(stream, data);
    }
    public void Load(BinaryFormatter formatter, Stream stream)
    {
        data = (OptionsData)formatter.Deserialize(stream);

        // A profile still holding a placeholder name stays uncreated, and its input data is not
        // applied.
        if(data.name != "NULL" && data.name != "New Profile")
        {
            name = data.name;
            created = true;
            newProf = false;

            MainGame.Get.input.Load(data.inputdata);
        }
    }
    public void Reset()
    {
        // Only the name and flags reset; data keeps its last loaded or saved contents.
        name = "New Profile";
        created = false;
        newProf = true;
    }
}
