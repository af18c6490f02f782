/*
 * Persists game state as binary files under Application.persistentDataPath: a list of profiles
 * plus the selected profile's name, per-profile options, shared achievements, per-save snapshots
 * of scene objects, and an XML display config. Initialize gathers the scene's saveable components
 * into lists and has them allocate IDs. SaveGame turns them into data objects in one List<object>
 * and serializes it, while ReadSave deserializes that list and routes each entry, by exact runtime
 * type, to the component with a matching ID. Loading runs as a coroutine that may load the save's
 * level first and reads the save only after the scene settles. The levelChanged flag links a
 * level-exit save, the next scene's OnLevelWasLoaded and LoadRoutine, so carried-over data is read
 * into the newly loaded level.
 */
using System;
using System.IO;
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;

/// <summary>
/// Lives on a GameObject: Unity calls Awake, Start, Update and OnLevelWasLoaded, and other code
/// calls the public save, load and profile methods.
/// </summary>
public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Awake replaces this default with a full path, and both SaveProfiles and LoadProfiles read
    /// it.
    /// </summary>
    public string currentProfiles = "ProfileData.pro";
    /// <summary>
    /// Start, SaveGame and ReadSave each overwrite this with the path of the save file they last
    /// used.
    /// </summary>
    public string currentFilePath = "SaveData.sav";
    public string optionsFile = "Options.opt";
    public string achievementsFile = "Achievements.ach";
    /// <summary>
    /// Set from LoadGame until the end of LoadRoutine, and LoadGame ignores calls while it is set,
    /// so one load coroutine runs at a time.
    /// </summary>
    bool loading;

    /// <summary>
    /// Set by LevelChanged or by a LEVELEXIT save. OnLevelWasLoaded reads it to start a load of
    /// LastSave, LoadRoutine reads it to skip loading a scene, and the end of LoadRoutine clears
    /// it.
    /// </summary>
    private bool levelChanged;
    /// <summary>
    /// Scratch list that SaveGame fills and serializes and ReadSave replaces with the deserialized
    /// list. It holds mixed data types, which are told apart only by runtime type when read.
    /// </summary>
    public List<object> saveObjects { get; set; }
    /// <summary>
    /// Initialize refills Sounds and Anims from Resources.FindObjectsOfTypeAll, which also returns
    /// loaded assets and inactive objects, not only active scene objects.
    /// </summary>
    public List<AudioClip> Sounds = new List<AudioClip>();
    public List<AnimationClip> Anims = new List<AnimationClip>();
    public List<Texture2D> Txtrs = new List<Texture2D>();
    /// <summary>
    /// Initialize refills this list, Add appends to it, and ReadSave adds the objects it
    /// instantiates. ReadSave also uses it as the lookup table for saved ItemData.
    /// </summary>
    public List<Item> Items { get; set; }
    /// <summary>
    /// Nothing in this class adds to Enemies or SaveIDs. They are cleared on level load and
    /// otherwise keep whatever other code puts in them.
    /// </summary>
    public List<EnemyData> Enemies { get; set; }
    public List<Trigger> Triggers { get; set; }
    public List<SaveID> SaveIDs { get; set; }
    public List<WaypointContainer> WPConts { get; set; }
    public List<string> Cutscenes { get; set; }
    public List<BossScript> Bosses { get; set; }
    public List<AnimationSave> Animations { get; set; }

    /// <summary>
    /// Holds the resolution and fullscreen values that ReadIni reads from Config.xml and SaveIni
    /// writes back.
    /// </summary>
    public IniOptions inioptions = new IniOptions();

    /// <summary>
    /// SAVE snapshots every tracked object in the scene. LEVELEXIT keeps only what travels with the
    /// player to the next level and marks the player data as an exit.
    /// </summary>
    public enum SaveType { SAVE, LEVELEXIT };

    public bool IsLoading { get { return loading; } }
    /// <summary>
    /// Makes the next OnLevelWasLoaded start a load of the profile's LastSave.
    /// </summary>
    public void LevelChanged()
    {
        levelChanged = true;
    }

    /// <summary>
    /// The lists are created here, before any Start runs, so other components may add to them
    /// early. Initialize and OnLevelWasLoaded rely on them being non-null.
    /// </summary>
    void Awake()
    {
        saveObjects = new List<object>();
        Items = new List<Item>();
        Enemies = new List<EnemyData>();
        Triggers = new List<Trigger>();
        SaveIDs = new List<SaveID>();
        WPConts = new List<WaypointContainer>();
        Cutscenes = new List<string>();
        Bosses = new List<BossScript>();
        Animations = new List<AnimationSave>();

        currentProfiles = Application.persistentDataPath + "/ProfileData.pro";
    }

    /// <summary>
    /// Profile, options and achievement files are read only in the Menu scene or within the first
    /// five seconds of play, so later gameplay scenes do not reload them.
    /// </summary>
    void Start()
    {
        if (Application.loadedLevelName == "Menu" || Time.time < 5.0f)
        {
            // Built from the profile selected at this point. LoadProfiles below may then switch
            // SelectedProfile, and SaveGame and ReadSave set this field again later.
            currentFilePath = Application.persistentDataPath + "/SaveData_" + MainGame.Get.SelectedProfile.name + ".sav";
            // With no profile file yet, SaveProfiles writes one from the in-memory profiles, and
            // options are not loaded from disk.
            if (File.Exists(currentProfiles))
            {
                Debug.Log("Loading existing profiles");
                LoadProfiles();
                LoadOptions();
            }
            else
            {
                SaveProfiles();
                Debug.Log("No profile file found. Creating one and saving all the shit it needs");
            }

            GetComponent<SaveManager>().LoadAchevements();
        }
        // Runs on every Start, whether or not the branch above ran.
        Initialize();
    }

    /// <summary>
    /// ReadSave later finds objects by the IDs allocated here, so a saved entry is only restored
    /// when its object gets the same ID in the scene being loaded.
    /// </summary>
    public void Initialize()
    {

        Sounds = Resources.FindObjectsOfTypeAll<AudioClip>().ToList();
        Anims = Resources.FindObjectsOfTypeAll<AnimationClip>().ToList();
        // FindObjectsOfType returns only active loaded objects, unlike the calls above, so
        // inactive waypoint containers are not listed.
        WPConts = FindObjectsOfType<WaypointContainer>().ToList();

        // Triggers, Items, Bosses and Animations are cleared before refilling, so calling
        // Initialize again does not add duplicates.
        Triggers.Clear();
        Triggers.AddRange(Resources.FindObjectsOfTypeAll<Trigger>());
        // Triggers flagged DontSave are dropped here, so they get no ID and are never written or
        // restored.
        Triggers.RemoveAll(o => o.DontSave);

        Items.Clear();
        Items.AddRange(Resources.FindObjectsOfTypeAll<Item>());

        Bosses.Clear();
        Bosses.AddRange(Resources.FindObjectsOfTypeAll<BossScript>());

        Animations.Clear();
        Animations.AddRange(Resources.FindObjectsOfTypeAll<AnimationSave>());

        foreach (var trigger in Triggers) {
            trigger.AllocateID();
        }
        foreach (var boss in Bosses)
        {
            boss.AllocateID(false);
        }

        foreach (var anim in Animations)
        {
            anim.AllocateID(false);
        }

        foreach (var item in Items)
        {
            item.AllocateID(false);
        }
    }

    /// <summary>
    /// Lets an item created after Initialize join the saved set. No duplicate check is done.
    /// </summary>
    public void Add(Item item)
    {
        Items.Add(item);
    }

    /// <summary>
    /// Quick save and quick load through input buttons, allowed only while no menu is open.
    /// </summary>
    void Update()
    {
        // MissionLog.Get is tested through Unity's bool conversion, so a missing or destroyed log
        // skips this check instead of blocking input.
        if (MissionLog.Get && MissionLog.Get.chapterComplete)
        {
            return;
        }

        if (MainGame.Get.MenuStack.Count == 0)
        {
            if (MainGame.Get.input.GetButtonDown("Save"))
            {
                SaveGame(SaveType.SAVE, "quicksave");
            }

            if (MainGame.Get.input.GetButtonDown("Load"))
            {
                // Loads the name recorded by the last SaveGame or ReadSave, for example
                // quicksave_C1L2.
                LoadGame(MainGame.Get.SelectedProfile.data.LastSave);
            }
        }
    }

    #region Profiles
    /// <summary>
    /// The options file name includes the profile name, so each profile has its own options.
    /// FileMode.Create truncates any old file.
    /// </summary>
    public void SaveOptions()
    {
        try
        {
            optionsFile = Application.persistentDataPath + "/Options_"+ MainGame.Get.SelectedProfile.name+ ".opt";
            Stream stream = File.Open(optionsFile, FileMode.Create);
            BinaryFormatter bFormatter = new BinaryFormatter();
            bFormatter.Binder = new VersionDeserializationBinder();
            MainGame.Get.SelectedProfile.options.Save(bFormatter, stream);
            stream.Close();
        }
        catch (System.NullReferenceException e)
        {
            // This method and the other profile methods catch only NullReferenceException, so IO
            // errors such as a locked file leave the method.
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// When Config.xml is missing or empty, writes a default 1920 by 1080 fullscreen config. Either
    /// way, the file is then read.
    /// </summary>
    public void CreateIni()
    {
        string path = Application.persistentDataPath + "/Config.xml";
        FileInfo fInfo = new FileInfo(path);
        if (fInfo.Exists && fInfo.Length > 0)
        {
            ReadIni();
            return;
        }
        else if (!fInfo.Exists || fInfo.Length == 0)
        {
            StreamWriter sw = fInfo.CreateText();
            sw.Write("<options>\n<resolutionx>1920</resolutionx>\n<resolutiony>1080</resolutiony>\n<fullscreen>1</fullscreen>\n</options>");
            sw.Close();
            Debug.Log("Created new xml file to: " + Application.persistentDataPath);
        }
        ReadIni();
    }

    /// <summary>
    /// If the file is missing, inioptions keeps its current values, but SetOptions still applies
    /// them.
    /// </summary>
    public void ReadIni()
    {
        string path = Application.persistentDataPath + "/Config.xml";
        XmlDocument doc = new XmlDocument();

        if (File.Exists(path))
        {
            doc.Load(path);
            XmlNode resx = doc.SelectSingleNode("options/resolutionx");
            XmlNode resy = doc.SelectSingleNode("options/resolutiony");
            XmlNode full = doc.SelectSingleNode("options/fullscreen");

            int x;
            int y;
            int fscreen;

            // TryParse leaves the value at 0 when the text is not an integer. So a bad resolution
            // entry becomes 0, and any fullscreen value other than 1 means windowed.
            Int32.TryParse(resx.InnerText, out x);
            Int32.TryParse(resy.InnerText, out y);
            Int32.TryParse(full.InnerText, out fscreen);

            inioptions.resolutionx = x;
            inioptions.resolutiony = y;

            if (fscreen == 1) { inioptions.fullscreen = true; }
            else { inioptions.fullscreen = false; }
        }
        inioptions.SetOptions();
    }

    public void SaveIni()
    {
        string path = Application.persistentDataPath + "/Config.xml";
        XmlDocument doc = new XmlDocument();

        // Nothing is written when the file does not exist yet, because CreateIni is what creates
        // it. Otherwise the whole content is rebuilt from inioptions and replaces the old file.
        if (File.Exists(path))
        {
            XmlElement root = doc.CreateElement("options");
            XmlElement resx = doc.CreateElement("resolutionx");
            XmlElement resy = doc.CreateElement("resolutiony");
            XmlElement fscreen = doc.CreateElement("fullscreen");

            resx.InnerText = inioptions.resolutionx.ToString();
            resy.InnerText = inioptions.resolutiony.ToString();
            if (inioptions.fullscreen == true)
            {
                fscreen.InnerText = "1";
            }
            else
            {
                fscreen.InnerText = "0";
            }

            root.AppendChild(resx);
            root.AppendChild(resy);
            root.AppendChild(fscreen);
            doc.AppendChild(root);

            doc.Save(path);
        }
    }

    /// <summary>
    /// All profiles share one achievements file, unlike options and saves.
    /// </summary>
    public void SaveAchievements()
    {
        try
        {
            achievementsFile = Application.persistentDataPath + "/Achievements.ach";
            Stream stream = File.Open(achievementsFile, FileMode.Create);
            BinaryFormatter bFormatter = new BinaryFormatter();
            bFormatter.Binder = new VersionDeserializationBinder();
            Achievements.Get.Save(bFormatter, stream);
            stream.Close();
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogException(e);
        }
    }

    public void LoadAchevements()
    {
        try
        {
            achievementsFile = Application.persistentDataPath + "/Achievements.ach";
            // With no file there is nothing to restore, and the current achievement state is left
            // as it is.
            if (!File.Exists(achievementsFile)) { return; }
            Stream stream = File.Open(achievementsFile, FileMode.Open);
            BinaryFormatter bFormatter = new BinaryFormatter();
            bFormatter.Binder = new VersionDeserializationBinder();
            Achievements.Get.Load(bFormatter, stream);
            stream.Close();
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogException(e);
        }
    }

    public void LoadOptions()
    {
        try
        {
            optionsFile = Application.persistentDataPath + "/Options_" + MainGame.Get.SelectedProfile.name + ".opt";
            // OpenOrCreate makes an empty file when none exists, so for a new profile the Load
            // call may see a zero-length stream.
            Stream stream = File.Open(optionsFile, FileMode.OpenOrCreate);
            BinaryFormatter bFormatter = new BinaryFormatter();
            bFormatter.Binder = new VersionDeserializationBinder();
            MainGame.Get.SelectedProfile.options.Load(bFormatter, stream);
            stream.Close();
            // Applies the loaded options through the menu after the stream is closed.
            MainMenu.Get.ApplyOptions(false);
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// File layout: each profile's own data in the order of MainMenu.Get.profiles, then the
    /// selected profile's name as one serialized string. LoadProfiles reads them back in that
    /// order, so both methods must see the same number and order of profiles.
    /// </summary>
    public void SaveProfiles()
    {
        try
        {
            //The file path
            Stream stream = File.Open(currentProfiles, FileMode.Create);
            BinaryFormatter bFormatter = new BinaryFormatter();
            bFormatter.Binder = new VersionDeserializationBinder();
            foreach (Profile pro in MainMenu.Get.profiles)
            {
                pro.Save(bFormatter, stream);
            }
            // Written last so that LoadProfiles can treat it as optional.
            bFormatter.Serialize(stream, MainGame.Get.SelectedProfile.name);
            stream.Close();
            // Options are saved on every SaveProfiles call, including the one after each SaveGame.
            SaveOptions();
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogException(e);
        }

    }

    /// <summary>
    /// Deletes every .sav file in the data folder, for all profiles, and leaves profile, options,
    /// achievement and config files. The extension test is exact, so a file ending in .SAV stays.
    /// </summary>
    public void ClearProfiles()
    {
        try {
            DirectoryInfo directory = new DirectoryInfo(Application.persistentDataPath + "/");
            FileInfo[] info = directory.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            Debug.Log(info.Length+ "Files found");

            foreach (FileInfo file in info) {
                if (file.Extension == ".sav")
                {
                    file.Delete();
                    Debug.Log("Deleted Save Data:" + file);
                }
            }
        }
        catch (System.NullReferenceException e) { Debug.LogException(e); }

    }

    public void LoadProfiles()
    {
        try
        {
            Stream stream = File.Open(currentProfiles, FileMode.Open);
            BinaryFormatter bFormatter = new BinaryFormatter();
            bFormatter.Binder = new VersionDeserializationBinder();

            foreach (Profile pro in MainMenu.Get.profiles)
            {
                pro.Load(bFormatter, stream);
            }

            // Checks for bytes left after the profile records. A file without the trailing name
            // keeps the current selection, as does a name that matches no profile.
            if (stream.Position < stream.Length)
            {
                string lastProf = (string)bFormatter.Deserialize(stream);
                Profile prof = MainMenu.Get.profiles.Find(o => o.name == lastProf);
                if (prof != null)
                {
                    MainGame.Get.SelectedProfile = prof;
                }
            }
            stream.Close();

        }
        catch (System.NullReferenceException e)
        {
            Debug.LogException(e);
        }

    }


    /// <summary>
    /// fileName is the save name without folder or .sav. File.Delete does not treat a missing file
    /// as an error, and other failures are logged.
    /// </summary>
    public void DeleteSave(string fileName)
    {
        try
        {
            File.Delete(Application.persistentDataPath + "/"+fileName+".sav");

        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }
    #endregion

    #region Save

    /// <summary>
    /// nextLevel matters only for LEVELEXIT, where it names the level the save belongs to. Nothing
    /// is written during game over or in the Menu scene, and any exception is logged instead of
    /// thrown.
    /// </summary>
    public void SaveGame(SaveType type, string saveName, string nextLevel = null)
    {
        if (Player.Get && Player.Get.GetGameOver)
        {
            return;
        }

        Debug.Log("Trying to save game : " + saveName);

        try
        {
            if (Application.loadedLevelName != "Menu")
            {
                // Clearing the reused list means the file holds only objects from this call.
                if (saveObjects != null) { saveObjects.Clear(); }
                else { saveObjects = new List<object>(); }
                PlayerInventory playerInventory = Player.Get.GetComponent<PlayerInventory>();

                switch (type)
                {

                    case SaveType.SAVE:

                        foreach (Item item in Items)
                        {
                            // Unity objects destroyed since Initialize compare as false and are
                            // skipped, here and in the loops below.
                            if (!item) { continue; }

                            // An item gets INVENTORY when it is in the inventory or is the
                            // selected item, allows the inventory and is a pickup. Every other
                            // item has the state removed, so stale flags from earlier saves do not
                            // persist. For example, a pickup held as the selected item but absent
                            // from the inventory list still saves as INVENTORY.
                            if (playerInventory.Items.Contains(item) && !item.DoNotLetInsideInventory && item.CheckType(Item.PropertyType.Pickup))
                            {
                                item.data.SetState(ItemStates.INVENTORY);
                            }

                            else if (Player.Get.SelectedItem == item.transform && !item.DoNotLetInsideInventory && item.CheckType(Item.PropertyType.Pickup))
                            {
                                item.data.SetState(ItemStates.INVENTORY);
                            }
                            else {
                                item.data.RemState(ItemStates.INVENTORY);
                            }

                            // SaveData refreshes item.data before it is added, so the state set
                            // above goes into the file.
                            item.SaveData();
                            saveObjects.Add(item.data);
                        }
                        foreach (EnemyData enem in Enemies)
                        {
                            if (!enem) { continue; }
                            saveObjects.Add(enem.StoreData());
                        }
                        foreach (Trigger trigger in Triggers)
                        {
                            if (!trigger) { continue; }
                            saveObjects.Add(trigger.SaveTrigger());
                        }
                        if (Player.Get)
                        {
                            Player.Get.SavePlayer();
                            saveObjects.Add(Player.Get.data);
                        }

                        if (MissionLog.Get)
                        {
                            if (MissionLog.Get.data.SaveData() != null)
                            {
                                saveObjects.Add(MissionLog.Get.data.SaveData());
                            }

                            Tutorial tutori = MissionLog.Get.gameObject.GetComponent<Tutorial>();
                            if (tutori)
                            {
                                TutoData tuto = new TutoData(tutori.GetTaskID(), tutori.IsDone());
                                saveObjects.Add(tuto);
                            }
                        }
                        // Each cutscene entry is stored as a bare string, and ReadSave puts every
                        // string it meets back into Cutscenes.
                        foreach (string cut in Cutscenes)
                        {
                            if (string.IsNullOrEmpty(cut)) { continue; }
                            saveObjects.Add(cut);
                        }
                        LevelLogger logger = MainGame.Get.transform.GetComponent<LevelLogger>();
                        if (logger)
                        {
                            saveObjects.Add(logger.SaveData());
                        }
                        else
                        {
                            Debug.LogError("NO LOGGER FOUND!!");
                        }

                        // Here and for bosses and animations, an entry whose save call returns
                        // null is left out of the file.
                        foreach (SaveID sid in SaveIDs)
                        {
                            if (!sid) { continue; }
                            SaveIDData id = sid.Save();
                            if (id != null)
                            {
                                saveObjects.Add(id);
                            }
                        }

                        foreach (BossScript sid in Bosses)
                        {
                            if (!sid) { continue; }
                            BossData id = sid.Save();
                            if (id != null)
                            {
                                saveObjects.Add(id);
                            }
                        }

                        foreach (AnimationSave asave in Animations)
                        {
                            if (!asave) { continue; }
                            AnimData data = asave.SaveObj();
                            if (data != null)
                            {
                                saveObjects.Add(data);
                            }
                        }

                        break;

                    // Exit save: inventory items, the selected item and combine children are all
                    // forced to INVENTORY, followed by the player data. Triggers, enemies, the
                    // mission log and the other objects are not written.
                    case SaveType.LEVELEXIT:
                        // Makes the next OnLevelWasLoaded load this save into the new scene.
                        levelChanged = true;

                        foreach (Item item in playerInventory.Items)
                        {
                            if (!item) { continue; }
                            item.data.SetState(ItemStates.INVENTORY);
                            item.SaveData();
                            saveObjects.Add(item.data);
                        }

                        if (Player.Get.SelectedItem != null)
                        {
                            Item item = Player.Get.SelectedItem.GetComponent<Item>();
                            if (item)
                            {
                                item.data.SetState(ItemStates.INVENTORY);
                                item.SaveData();
                                saveObjects.Add(item.data);
                            }
                        }

                        // A combine child is kept if it has no parent, or if its parent has an
                        // Item component that is in the inventory. A child whose parent lacks an
                        // Item is skipped.
                        List<Item> combineChildren = Items.FindAll(o => o.combineChild);
                        foreach (Item item in combineChildren)
                        {
                            if (!item) { continue; }
                            if (item.transform.parent)
                            {
                                Item creat = item.transform.parent.GetComponent<Item>();
                                if (!creat) { continue; }
                                if (!playerInventory.Items.Contains(creat)) { continue; }
                            }
                            item.data.SetState(ItemStates.INVENTORY);
                            item.SaveData();
                            saveObjects.Add(item.data);
                        }

                        Player.Get.SavePlayer();
                        // Marks this player data as coming from a level exit before it is
                        // serialized.
                        Player.Get.data.exit = true;
                        saveObjects.Add(Player.Get.data);
                        break;
                }

                // Skill data is added for both save types.
                SkillData skillData = SkillEditor.Get.SaveSkills();
                if (skillData != null)
                {
                    saveObjects.Add(SkillEditor.Get.SaveSkills());
                }


                // For example, a LEVELEXIT to Chapter02_Level01 yields C2L1, while a SAVE always
                // uses the current scene name.
                string parsedLevel = ParsedLevelName(!string.IsNullOrEmpty(nextLevel) && type == SaveType.LEVELEXIT ? nextLevel : null);

                // The path joins profile, save name and level code with underscores, for example
                // P1_quicksave_C1L2.sav for profile P1. ReadSave rebuilds it from the profile and
                // LastSave.
                currentFilePath = Application.persistentDataPath + "/" + MainGame.Get.SelectedProfile.name + "_" + saveName + "_" + parsedLevel + ".sav";
                Stream stream = File.Open(currentFilePath, FileMode.Create);
                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.Serialize(stream, saveObjects);
                stream.Close();

                if (Player.Get) { Player.Get.SetScreenText("Game Saved."); }

                MainGame.Get.TopInformation("Game Saved");

                // LastSave keeps the name without profile or extension, such as quicksave_C1L2,
                // which is the form LoadGame, GetLevelName and ReadSave expect.
                MainGame.Get.SelectedProfile.data.LastSave = saveName + "_" + parsedLevel;
                // Writes LastSave to disk and also saves options.
                SaveProfiles();
                Debug.Log("Game saved: " + MainGame.Get.SelectedProfile.data.LastSave);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Turns a level name into the short code used in save file names. For example,
    /// Chapter01_Level02 becomes CHAPTER01 LEVEL02, splits into two parts, loses HAPTER0 and EVEL0,
    /// and returns C1L2. A name that does not split into exactly two parts falls back to the
    /// current scene name, even when nextLevel was given.
    /// </summary>
    public string ParsedLevelName(string nextLevel = null)
    {
        string[] parts;

        if (string.IsNullOrEmpty(nextLevel))
        {
            parts = Application.loadedLevelName.Replace("_", " ").ToUpper().Split(' ');
        }
        else
        {
            parts = nextLevel.Replace("_", " ").ToUpper().Split(' ');
        }

        string tr = string.Empty;
        if (parts.Length == 2)
        {
            // Only the literal HAPTER0 and EVEL0 are removed, so CHAPTER10 stays whole and, with
            // LEVEL02, the code becomes CHAPTER10L2.
            parts[0] = parts[0].Replace("HAPTER0", string.Empty);
            parts[1] = parts[1].Replace("EVEL0", string.Empty);
            tr = parts[0] + parts[1];
        }
        else
        {
            tr = Application.loadedLevelName;
        }

        return tr;
    }

    /// <summary>
    /// Reverses ParsedLevelName. It splits a save name such as quicksave_C1L2 on underscores and
    /// rebuilds Chapter01_Level02 from the second part. With any other number of parts, such as
    /// start_x_C1L2, it returns the whole save name, which LoadRoutine then uses as a scene name.
    /// </summary>
    public string GetLevelName(string saveName)
    {
        string[] parts = saveName.Split('_');
        Debug.Log(saveName);

        string tr = string.Empty;
        if (parts.Length == 2)
        {
            // C is replaced before L, and the Chapter0 text it inserts has no capital L, so the
            // second replacement does not touch it.
            parts[1] = parts[1].Replace("C", "Chapter0");
            parts[1] = parts[1].Replace("L", "_Level0");
            tr = parts[1];
        }
        else
        {
            tr = saveName;
        }

        return tr;
    }

    public void DeleteProfileFile(Profile profile)
    {
        string path = Application.persistentDataPath;
        Debug.Log("Deleting.." + profile.name + " data");
        string[] fpathes = Directory.GetFiles(path);
        List<string> files = fpathes.ToList();
        // RemoveAll drops every file that is not a profile_*.sav save, Options_profile.opt or
        // Skills_profile.xml, so exactly those three kinds of file are deleted. The prefix test
        // includes the underscore, so profile A does not match files starting with A2_.
        files.RemoveAll(o => !(Path.GetFileName(o).StartsWith(profile.name + "_") && Path.GetFileName(o).EndsWith(".sav"))
            && Path.GetFileName(o) != "Options_" + profile.name + ".opt" && Path.GetFileName(o) != "Skills_" + profile.name + ".xml");
        foreach (string file in files)
        {
            File.Delete(file);
        }
    }

    #endregion

    #region Load

    public void LoadGame(string name)
    {
        if (!loading)
        {
            // The time scale is set near zero rather than to zero, and LoadRoutine times its waits
            // with unscaled delta time so they still advance.
            Time.timeScale = 0.00001f;
            loading = true;
            StartCoroutine(LoadRoutine(name));
        }
    }

    /// <summary>
    /// Unity calls this after each scene load. The lists are emptied so objects from the previous
    /// scene are not matched, then Initialize gathers the new scene's objects.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        saveObjects.Clear();
        Items.Clear();
        SaveIDs.Clear();
        Enemies.Clear();
        WPConts.Clear();
        Cutscenes.Clear();

        Initialize();
        // Records the scene just loaded in the profile.
        MainGame.Get.SelectedProfile.data.level = Application.loadedLevelName;

        // After a level-exit save, this loads that save into the new scene. LoadRoutine sees the
        // flag and does not load a level itself.
        if (levelChanged)
        {
            {
                LoadGame(MainGame.Get.SelectedProfile.data.LastSave);
            }
        }
    }

    /// <summary>
    /// Starts a coroutine that saves after the delay. No nextLevel is passed, so even a LEVELEXIT
    /// save made this way is named after the current scene.
    /// </summary>
    public void DelayedSave(SaveType type, string name, float delay)
    {
        StartCoroutine(DelaySave(type, name, delay));
    }

    IEnumerator DelaySave(SaveType type, string name, float delay)
    {
        // WaitForSeconds uses scaled time, so the wait stretches while the time scale is low.
        yield return new WaitForSeconds(delay);

        // Waits frame by frame for any running cutscene to end before saving.
        while (MainGame.Get.CutsceneRunning)
        {
            yield return null;
        }

        Debug.Log("Saving game.");

        yield return null;
        SaveGame(type, name);
    }

    /// <summary>
    /// Shows the loading menu and waits 1.25 real seconds. Unless levelChanged is set, it starts an
    /// async load of the save's level. It then waits 0.25 seconds, waits for the load to finish
    /// plus two frames, and calls ReadSave once the new scene's OnLevelWasLoaded has rebuilt the
    /// lists.
    /// </summary>
    IEnumerator LoadRoutine(string name)
    {
        float timer = 1.25f;

        MainMenu.Get.SetState(MainMenu.State.LOADING);

        Debug.Log("Started Loading");

        while (timer >= 0.0f)
        {
            timer -= Time.unscaledDeltaTime;
            yield return null;
        }

        Debug.Log(MainGame.Get.SelectedProfile.data.level.ToString()+"Level load ");

        if (!levelChanged)
        {
            // A name whose level part resolves to null, in any letter case, loads the scene at
            // build index 1 instead.
            if (GetLevelName(name).ToLower() != "null")
                MainMenu.Get.asyncoperation = Application.LoadLevelAsync(GetLevelName(name));
            else
                MainMenu.Get.asyncoperation = Application.LoadLevelAsync(1);
        }

        timer = 0.25f;
        while (timer >= 0.0f)
        {
            timer -= Time.unscaledDeltaTime;
            yield return null;
        }

        // Application.isLoadingLevel stays true while the async load runs.
        while (Application.isLoadingLevel)
        {
            yield return null;
        }
        yield return null;

        yield return null;


        // After a level exit, data is read only when the loaded scene index is above 1. Otherwise
        // any non-empty name is read, and an empty name reads nothing.
        if (levelChanged && Application.loadedLevel > 1)
        {
            Debug.Log("Loading game data... . . . .");
            yield return null;
            ReadSave(name);
        }
        else if (!string.IsNullOrEmpty(name))
        {
            Debug.Log("Loading game data... . . . .");
            yield return null;
            ReadSave(name);
        }

        // Resets the shared flags so the next save or load starts clean, then reloads the
        // profile's options.
        levelChanged = false;
        MainMenu.Get.state = MainMenu.State.LOADING;
        MainMenu.Get.menustate = MainMenu.MenuState.MAIN;
        loading = false;
        LoadOptions();
    }

    /// <summary>
    /// fileName is a LastSave-style name, and the path is rebuilt from the profile's data name,
    /// with a data name of NULL replaced by New Profile. Only NullReferenceException is caught.
    /// That also covers a file that is not a List&lt;object&gt;, because the as cast then leaves
    /// saveObjects null.
    /// </summary>
    public void ReadSave(string fileName)
    {
        try
        {
            string profileName = MainGame.Get.SelectedProfile.data.name;

            if (profileName == "NULL")
            {
                profileName = "New Profile";
            }
            currentFilePath = Application.persistentDataPath + "/" + profileName + "_" + fileName + ".sav";
            if (File.Exists(currentFilePath))
            {
                Stream stream = File.Open(currentFilePath, FileMode.Open);
                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.Binder = new VersionDeserializationBinder();
                saveObjects = bFormatter.Deserialize(stream) as List<object>;
                PlayerInventory inventory = Player.Get.GetComponent<PlayerInventory>();
                Debug.Log("Items list count: "+Items.Count);
                // Entries are dispatched by exact runtime type, so a subclass of a listed type
                // matches no branch and is ignored. Entries are applied in list order.
                foreach (var item in saveObjects)
                {
                    if (item == null) { continue; }
                    if (item.GetType() == typeof(ItemData))
                    {
                        ItemData itmData = (ItemData)item;
                        // An item matches only when both its ID and its GameObject name equal the
                        // saved ones.
                        Item sItem = Items.Find(obj => obj.GetID == itmData.id && obj.name == itmData.goname);
                        if (sItem)
                        {
                            sItem.LoadObject(itmData);

                            // A restored inventory item is hidden and put in the inventory list,
                            // but children of combined items stay out.
                            if (itmData.HasState(ItemStates.INVENTORY) && !itmData.isChild)
                            {
                                Debug.Log("Read save added item to inventroy: " + sItem.name);
                                inventory.Items.Add(sItem);
                                sItem.gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            // An item missing from the scene is recreated from a Resources prefab
                            // named goname. The (Clone) suffix is stripped so the object's name
                            // matches goname in later lookups.
                            UnityEngine.Object res = Resources.Load(itmData.goname);
                            if (res)
                            {
                                GameObject mgo = (GameObject)GameObject.Instantiate(res, Vector3.zero, Quaternion.identity);
                                Item citem = mgo.GetComponent<Item>();
                                mgo.name = mgo.name.Replace("(Clone)", string.Empty);
                                citem.LoadObject(itmData);
                                // A new object joins the inventory only when it is not a combine
                                // child, carries INVENTORY, allows the inventory and is a pickup.
                                // Unlike a found item, it is not deactivated here.
                                if (!citem.combineChild
                                    && itmData.HasState(ItemStates.INVENTORY) 
                                    && !citem.DoNotLetInsideInventory
                                    && citem.CheckType(Item.PropertyType.Pickup))
                                {
                                    inventory.Items.Add(citem);
                                }
                                Debug.LogWarning("Created object: " + mgo.name);
                                if (!Items.Contains(citem))
                                {
                                    Items.Add(citem);
                                }
                            }
                            else
                            {
                                Debug.Log("FAILED TO LOAD RESOURCE!!!! " + itmData.goname);
                            }
                        }
                    }
                    else if (item.GetType() == typeof(PlayerData))
                    {
                        PlayerData pdata = (PlayerData)item;
                        if (Player.Get)
                        {
                            // A save name containing start_ is passed to LoadPlayer as true.
                            Player.Get.LoadPlayer(pdata, fileName.Contains("start_"));
                        }
                        else { Debug.Log("Didn't find the player, weird :-)!!!"); }
                    }
                    else if (item.GetType() == typeof(EData))
                    {
                        EData data = (EData)item;
                        EnemyData en = Enemies.Find(obj => obj.ID == data.ID);
                        if (en)
                        {
                            en.LoadData(data);
                        }
                        else { Debug.Log("Didn't find the enemy, weird :-)!!!"); }
                    }
                    else if (item.GetType() == typeof(MissData))
                    {
                        if (MissionLog.Get)
                        {
                            MissionLog.Get.data.LoadData((MissData)item);
                        }
                    }
                    else if (item.GetType() == typeof(TriggerData))
                    {
                        TriggerData td = (TriggerData)item;
                        Trigger tr = Triggers.Find(obj => obj.ID == td.ID);
                        if (tr)
                        {
                            tr.LoadTrigger(td);
                        }
                        else
                        {
                            Debug.Log("DIDN'T FIND TRIGGER!!!!");
                        }
                    }
                    else if (item.GetType() == typeof(SkillData))
                    {
                        // Skills are reset and points zeroed first, so the saved skills replace
                        // the current ones instead of adding to them.
                        SkillEditor.Get.Reset();
                        SkillEditor.Get.SkillPoints = 0;
                        SkillEditor.Get.LoadSkills((SkillData)item);
                        PlayerSkills.Get.ResetSkills();
                    }
                    else if (item.GetType() == typeof(LevelLoggerData))
                    {
                        LevelLogger logger = MainGame.Get.transform.GetComponent<LevelLogger>();
                        if (logger)
                        {
                            logger.LoadData((LevelLoggerData)item);
                        }
                        else
                        {
                            Debug.LogError("NO LOGGER FOUND!!");
                        }
                    }
                    else if (item.GetType() == typeof(TutoData))
                    {
                        if (MissionLog.Get)
                        {
                            Tutorial tutori = MissionLog.Get.gameObject.GetComponent<Tutorial>();
                            if (tutori)
                            {
                                tutori.LoadTuto((TutoData)item);
                            }
                        }
                    }
                    else if (item.GetType() == typeof(string))
                    {
                        if (item!=null)
                        {
                            // Cutscene names are appended here, and only OnLevelWasLoaded empties
                            // the list.
                            Cutscenes.Add((string)item);
                        }
                    }
                    else if (item.GetType() == typeof(SaveIDData))
                    {
                        SaveIDData sidd = (SaveIDData)item;
                        if (sidd != null)
                        {
                         
                            // SaveIDs may hold destroyed entries, which the obj check skips.
                            SaveID save = SaveIDs.Find(obj => obj && obj.ID == sidd.ID);
                            if (save) { save.LoadSaveID(sidd); }
                            else
                            {
                                Debug.Log("Didn't find saveid: " + sidd.ID);
                            }
                        }
                        else
                        {
                            Debug.Log("Didn't find saveid: " + sidd.ID);
                        }
                    }
                    else if (item.GetType() == typeof(BossData)) {
                        BossData bd = (BossData)item;
                        BossScript bs = Bosses.Find(obj => obj.id == bd.id);
                        if (bs)
                        {
                            bs.Load(bd);
                        }
                    }
                    else if (item.GetType() == typeof(AnimData))
                    {
                        AnimData bd = (AnimData)item;
                        AnimationSave bs = Animations.Find(obj => obj.id == bd.id);
                        if (bs)
                        {
                            bs.LoadObj(bd);
                        }
                        else
                        {
                            Debug.LogError("ID DID NOT MATCH" + bd.id);
                        }
                    }
                }
                stream.Close();

                // LoadProfiles re-reads every profile from disk and may change SelectedProfile, so
                // LastSave is set after it.
                LoadProfiles();
                MainGame.Get.SelectedProfile.data.LastSave = fileName;
                Debug.Log("GameLoaded:" + currentFilePath);
                if (Player.Get) Player.Get.SetScreenText("Game Loaded.");
            }
            else
            {
                Debug.Log("Could not find " + currentFilePath);
            }
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogException(e);
        }
    }
    #endregion
}
