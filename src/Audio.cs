/*
 * A singleton component that holds the game's HUD, voice, impact and footstep clip references and
 * plays them on request. HudMusic, HudVoice and HudSound each start a PlaySound coroutine, which
 * adds a temporary AudioSource to this GameObject and destroys it when the clip ends, the menu
 * enters loading, or StopSound removes it. The listener is paused in Awake and unpaused once
 * Update has counted down about one second. Footstep lookup maps a material or texture name hash
 * to a GroundType, then FetchSound picks a random clip from that surface's list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Audio : MonoBehaviour
{

    #region fun enums	
    /// <summary>
    /// Decides in PlaySound whether the profile's music or voice volume scales the clip; SFX keeps
    /// the volume it was given.
    /// </summary>
    private enum SoundType
    {
        SFX,
        Voice,
        Music

    }

    public enum GroundType
    {
        Gravel,
        Concrete,
        Grass,
        Ceramic,
        WalkGrid,
		Barefoot,
        Carpet,
    }
    #endregion
    #region fun vars
    /// <summary>
    /// Set in Start, set again in Update whenever it is null, and cleared in OnDestroy, so Get
    /// returns null before this component's first Start.
    /// </summary>
    static Audio _instance;

    public AudioClip HudSnd_Skill;
    public AudioClip HudSnd_MindcontrolEnd;
    public AudioClip HudSnd_HeartBeat;
    public AudioClip HudSnd_Death;
    public AudioClip HudSnd_MissionComplete;
    public AudioClip HudSnd_Lifeline;
    public AudioClip HudSnd_Lifeline_beep;
    public AudioClip HudSnd_Lifeline_flatline;
    public AudioClip HudSnd_Pickup;
    public AudioClip HudSnd_PickupLoop;
    public AudioClip HudSnd_Supernatural;
    public AudioClip HudSnd_CinematicImpact;
    public AudioClip HudSnd_Holster;
    public AudioClip HudSnd_Channeling;
    public AudioClip HudSnd_Correct;
    public AudioClip HudSnd_OK;
    public AudioClip HudSnd_Use;
    public AudioClip HudSnd_Incorrect;
    public AudioClip HudSnd_Experience;
    public AudioClip HudSnd_CinematicBoom;
    public AudioClip HudSnd_LockedDoor;
    public AudioClip HudSnd_Detection;
    public AudioClip HudSnd_TelekShield;
    public AudioClip HudSnd_DefaultBreak;
    public AudioClip HudSnd_Killmusic;
    public AudioClip HudSnd_Killmusicb;
    public AudioClip HudSnd_LiquidPour;
    public AudioClip HudSnd_Ladder;
    public AudioClip HudSnd_Busted;
    public AudioClip HudSnd_DetectionViolin;
    public AudioClip HudSnd_MenuClick;
    public AudioClip HudSnd_MenuChange;
	public AudioClip Sfx_Pocket;
	public AudioClip Placeholder_Narration;
	
    public AudioClip vo_Kill;
    public AudioClip vo_DoubleKill;
    public AudioClip vo_TripleKill;
    public AudioClip vo_MultiKill;

    /// <summary>
    /// BodyCollision indexes DefaultBodyhits at random, so it needs at least one clip when a
    /// ragdolled hip lands softly.
    /// </summary>
    public List<AudioClip> DefaultThuds;
    public List<AudioClip> DefaultBodyhits;
    public List<AudioClip> DefaultLiquidhits;

    public GenericVoicepack GenericVoicepack;
	
	public string Music_narration = "b1s_TheBatsAreOut.wav";
	
    #region material based Sounds

    public List<AudioClip> step_Concrete = new List<AudioClip>();
    public List<AudioClip> step_Gravel = new List<AudioClip>();
    public List<AudioClip> step_Grass = new List<AudioClip>();
    public List<AudioClip> step_Ceramic = new List<AudioClip>();
    public List<AudioClip> step_WalkGrid = new List<AudioClip>();
    public List<AudioClip> step_barefoot = new List<AudioClip>();
    public List<AudioClip> step_Carpet = new List<AudioClip>();


    [System.Serializable]
    public class MatSound
    {
        /// <summary>
        /// getStepSound compares only materialid against the hash of the material's name, so
        /// materialid must hold that hash; Mat and materialname are not read by this class.
        /// </summary>
        public Material Mat;
        public int materialid;
        public string materialname;
        public GroundType GType;
    }

    public List<MatSound> MaterialSound = new List<MatSound>();

    [System.Serializable]
    public class TexSound
    {
        public Texture2D Texture;
        /// <summary>
        /// Matched against txt.name.GetHashCode() in getStepSound(Texture2D); Texture and
        /// texturename are not read here.
        /// </summary>
        public int texturenamehash; //  Use hash for optimization
		public string texturename;
        public GroundType GType;
    }

    public List<TexSound> TextureSound = new List<TexSound>();

    #endregion

    #endregion
    #region fun methods
    void Awake()
    {
        // Keeps every sound silent until Update has counted muteofftimer below zero.
        AudioListener.pause = true;
    }

    void Start()
    {
        _instance = this;
		muteofftimer = 1f;
    }

    /// <summary>
    /// Seconds left before the listener is unpaused; at 60 frames per second about 60 Updates pass,
    /// and after that every Update sets pause to false again.
    /// </summary>
    float muteofftimer = 1f;
    void Update()
    {
        if (_instance == null)
            _instance = this;

		muteofftimer -= Time.deltaTime;
		if(muteofftimer < 0f)
			AudioListener.pause = false;
    }

    void LateUpdate()
    {

    }

    void OnDestroy()
    {
        _instance = null;
        MaterialSound = null;
        TextureSound = null;
    }

    /// <summary>
    /// Passes the request to the assigned voicepack; without one it logs the request and returns
    /// null, so callers must handle a null VoiceLine.
    /// </summary>
    public VoiceLine GetVoice(GenericVoiceType type,Gender gender)
    {
		if(GenericVoicepack) {
			return GenericVoicepack.GetVoice(type,gender);
		} else {
			Debug.LogError("No GenericVoicepack found!! "+type+" "+gender);
		}
		return null;
    }

    #region functions played can be considered from the "outside world"

    public void HudMusic(AudioClip clip, float volume = 1f)
    {
        StartCoroutine(PlaySound(clip, volume, 0, SoundType.Music));
    }

    public void HudVoice(AudioClip clip)
    {
        StartCoroutine(PlaySound(clip, 1f, 0, SoundType.Voice));
    }

    public void HudSound(AudioClip clip)
    {
        if (clip == null) return;
        // This overload returns early on a null clip and scales by the profile SFX volume; the
        // other two overloads use the volume they are given.
        StartCoroutine(PlaySound(clip, MainGame.Get.SelectedProfile.options.a_sfxvolume, 0));
    }

    public void HudSound(AudioClip clip, float volume)
    {
        StartCoroutine(PlaySound(clip, volume, 0));
    }

    public void HudSound(AudioClip clip, float volume, float delay)
    {
        StartCoroutine(PlaySound(clip, volume, delay));
    }

    /// <summary>
    /// Each call gets its own AudioSource, so overlapping sounds don't cut each other off. Example:
    /// HudMusic(clip, 0.5f) with a music option of 0.8 gives a source volume of 0.4, while
    /// HudSound(clip, 0.5f) stays at 0.5.
    /// </summary>
    IEnumerator PlaySound(AudioClip clip, float vol, float del, SoundType type = SoundType.SFX)
    {
        yield return new WaitForSeconds(del);
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.volume = vol;
        switch (type)
        {
            case SoundType.Music:
                // Music and voice ignore the listener's global volume, so only the profile setting
                // scales them.
                source.ignoreListenerVolume = true;
                if (MainGame.Get)
                    source.volume = vol * MainGame.Get.SelectedProfile.options.a_musicvolume;
                break;
            case SoundType.Voice:
                source.ignoreListenerVolume = true;
                if (MainGame.Get)
                    source.volume = vol * MainGame.Get.SelectedProfile.options.a_voicevolume;
                break;
        }
        source.clip = clip;
        source.Play();
        // The source check also ends the loop once StopSound has destroyed this source.
        while (source && source.isPlaying)
        {
            // Entering the loading state cuts the sound off at once, so it does not carry on
            // through the load.
            if (MainMenu.Get.state == MainMenu.State.LOADING)
            {
                if (source)
                    Destroy(source);
                break;
            }
            if (type == SoundType.Music)
            {
                // On every frame a music clip plays, MusicManager is stopped again unless changing
                // is disabled, so its music doesn't play over this clip.
                if (!(MusicManager.Get.DisableChanging))
                {
                    MusicManager.Get.StopAll();
                }
            }
            yield return null;
        }
        if (source)
            Destroy(source);
    }

    public void StopSound()
    {
        AudioSource[] sources = gameObject.GetComponents<AudioSource>();
        foreach (AudioSource a in sources)
        {
            // The source MusicManager holds as tmpSource is spared; destroying the others makes
            // their PlaySound loops exit.
            if (a != MusicManager.Get.tmpSource)
                Destroy(a);
        }
    }



    #endregion

    #region stepSounds

    public AudioClip getStepSound(Material mat)
    {
        if (mat == null)
            return null;
        // Returns null when the material is null or when no entry's materialid equals the hash of
        // its name.
        MatSound m = MaterialSound.Find(o => (o.materialid == mat.name.GetHashCode()));
        if (m == null)
            return null;

        return FetchSound(m.GType);


    }



    public AudioClip getStepSound(Texture2D txt)
    {

        // Logs "Null" and returns null when no entry matches the texture name's hash.
        TexSound t = TextureSound.Find(o => o.texturenamehash == txt.name.GetHashCode());


        if (t == null)
        {
            Debug.Log("Null");
            return null;
        }



        return FetchSound(t.GType);

    }

    public AudioClip FetchSound(GroundType GType)
    {
        // Mental clothing overrides the surface, so every step uses the barefoot list.
        if (Player.Get.clothes == Player.CLOTHES.MENTAL)
            GType = GroundType.Barefoot;

        // Each case picks a random clip; Random.Range with int bounds excludes the upper bound, so
        // three concrete clips give index 0, 1 or 2. An empty list or an unmatched type returns
        // null.
        switch (GType)
        {
            case GroundType.Barefoot:
                if (step_barefoot.Count > 0)
                    return step_barefoot[Random.Range(0, step_barefoot.Count)];
                break;
            case GroundType.Concrete:
                if (step_Concrete.Count > 0)
                    return step_Concrete[Random.Range(0, step_Concrete.Count)];
                break;
            case GroundType.Grass:
                if (step_Grass.Count > 0)
                    return step_Grass[Random.Range(0, step_Grass.Count)];
                break;
            case GroundType.Gravel:
                if (step_Gravel.Count > 0)
                    return step_Gravel[Random.Range(0, step_Gravel.Count)];
                break;
            case GroundType.Ceramic:
                if (step_Ceramic.Count > 0)
                    return step_Ceramic[Random.Range(0, step_Ceramic.Count)];
                break;
            case GroundType.WalkGrid:
                if (step_WalkGrid.Count > 0)
                    return step_WalkGrid[Random.Range(0, step_WalkGrid.Count)];
                break;
            case GroundType.Carpet:
                if (step_Carpet.Count > 0)
                    return step_Carpet[Random.Range(0, step_Carpet.Count)];
                break;

        }


        return null;
    }



    #endregion

    #endregion

    #region get set variables
    /// <summary>
    /// Static accessor for the active instance; null before Start and after destruction.
    /// </summary>
    public static Audio Get
    {
        get { return _instance; }
    }
    #endregion
}
