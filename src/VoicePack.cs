/*
 * Voice data types. VoiceLine holds a clip and a subtitle key that is translated through the
 * language manager. Phone answers and conversation packs group voice lines. Voicepack stores lines
 * for four situations and returns a random line for a requested situation.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VoiceLine
{
    public AudioClip clip;
    public bool cutsceneline;
    [MultilineAttribute]
    public string subtitlestr = string.Empty;
    /// <summary>
    /// Reading gives the translated text, while writing stores the raw key in subtitlestr.
    /// </summary>
    public string subtitle
    {
        get { return translatedstr; }
        set { this.subtitlestr = value;}
    }
    public string translatedstr
    {
        get
        {
            // An empty key gives an empty string without using the language manager.
            if (this.subtitlestr.Length == 0) return string.Empty;

            if (MainGame.Get && MainGame.Get.languageManager != null)
            {
                if (this.subtitlestr.Length > 0 && this.subtitlestr != string.Empty && this.subtitlestr != null)
                {
                    string value = MainGame.Get.languageManager.GetTextValue(this.subtitlestr);

                    // A null lookup means the key is unknown and an empty value means it has no
                    // text; each case returns its own placeholder message so the fault is visible
                    // in game.
                    if (value == null)
                        return "MISSING TRANSLATION KEY";

                    if (value == string.Empty)
                        return "EMPTY KEY!";

                    return value;
                }

                return "Empty translation key..";
            }

            // Returned whenever no MainGame or language manager exists, for example when this is
            // read in the editor outside play mode.
            return "MISSING LANGUAGE MANAGER INSTANCE - (PRESS PLAY)";
        }

        set
        {
            // Setting stores the raw key, the same as the subtitle setter.
            this.subtitlestr = value;
        }
    }

    public int id = -1;
    public int uniquehash;
}

[System.Serializable]
public class PhoneAnswer
{
    public ItemProperty results;
    public string number = string.Empty;
    public List<VoiceLine> reply = new List<VoiceLine>();
}

[System.Serializable]
public class ConversationPack
{
    public Transform target;
    [SerializeField]
    public List<VoiceLine> mylines = new List<VoiceLine>();
    [SerializeField]
    public List<VoiceLine> answers = new List<VoiceLine>();
}

[System.Serializable]
public class Voicepack : ScriptableObject
{
    public enum VoiceType
    {
        MeetPlayer,
        Wondering,
        Busted,
        Findbody
    }

    public List<VoiceLine> MeetPlayer = new List<VoiceLine>();
    public List<VoiceLine> Wondering = new List<VoiceLine>();
    public List<VoiceLine> Busted = new List<VoiceLine>();
    public List<VoiceLine> Findbody = new List<VoiceLine>();

    /// <summary>
    /// Picks a random line from the list for the type; the int Random.Range excludes its maximum,
    /// so a list of 3 yields index 0, 1 or 2. Empty lists and unknown types return null.
    /// </summary>
    public VoiceLine GetVoice( VoiceType type )
    {
        switch( type )
        {
            case VoiceType.MeetPlayer:
                if ( this.MeetPlayer.Count > 0 )
                    return this.MeetPlayer[UnityEngine.Random.Range( 0, this.MeetPlayer.Count )];
                else
                    return null;
                
            case VoiceType.Wondering:
                if ( this.Wondering.Count > 0 )
                    return this.Wondering[UnityEngine.Random.Range( 0, this.Wondering.Count )];
                else
                    return null;
                
            case VoiceType.Busted:
                if ( this.Busted.Count > 0 )
                    return this.Busted[UnityEngine.Random.Range( 0, this.Busted.Count )];
                else
                    return null;
                
            case VoiceType.Findbody:
                if ( this.Findbody.Count > 0 )
                    return this.Findbody[UnityEngine.Random.Range( 0, this.Findbody.Count )];
                else
                    return null;
        }
        
        return null;
    }
}
