/*
 * Plays looping background music through one AudioSource on this object, switching tracks by area
 * (with a fade) or by song name (instantly), and fading out on request. tmpSource is the current
 * source; changeRunning, fading and DisableChanging gate ChangeSong(area) while a change or fade
 * is underway, and the coroutines clear changeRunning and fading when they finish. Update keeps
 * the volume on the profile's music option while idle and calls ResetAll after 15 seconds of
 * silence.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class MusicManager : MonoBehaviour {
	public List<string> MusicList;
	public MusicArea lastArea;
	public string lastSong;
	public AudioSource tmpSource;
	public bool DisableChanging;
	 
	/// <summary>
	/// Seconds tmpSource has spent not playing while a song or area is remembered; only ResetAll
	/// sets it back to zero.
	/// </summary>
	float reinit=0;
	public bool fading=false;
	public bool changeRunning=false;
	/// <summary>
	/// Game time before which a repeat request for the same area is ignored.
	/// </summary>
	float nextChange=0;
	/// <summary>
	/// Source being faded out by ChangeSongSeq; ChangeSong(string) destroys it after stopping that
	/// coroutine so it is not left playing.
	/// </summary>
	private AudioSource crossfadeSource;
	//Singleton
	private static MusicManager _instance=null;
	/// <summary>
	/// Null until Start or Update has run on an instance.
	/// </summary>
	public static MusicManager Get{
		get {return _instance;}
	}
	
	public void OnLevelWasLoaded(int level) {
		if (tmpSource) tmpSource.Stop();
		ResetAll();
	}
	
	// Read Folder
	public void ReadFolder () {
		DirectoryInfo dir = new DirectoryInfo(Application.dataPath + "/Assets/Audio/Music/Resources");
		FileInfo[] info = dir.GetFiles("*.*", SearchOption.AllDirectories);
		MusicList = new List<string>();
		// "None" comes first, matching the clipname that ChangeSongSeq treats as silence.
		MusicList.Add("None");
        foreach (FileInfo f in info) 
        {
			// Skips Unity .meta files, but also any other file whose name contains "meta".
			if (!f.Name.Contains("meta")) {
				MusicList.Add(f.Name);
			}
       	}
    }
	
    	// Use this for initialization
	void Start () {
        _instance = this;
	}
	// Update is called once per frame
	void Update () {

        if (_instance == null)
        {
            _instance = this;
        }
        
        
        // While a fade or change runs, the coroutines set the volume instead.
        if (tmpSource && MainGame.Get&&!fading&&!changeRunning)
            tmpSource.volume = MainGame.Get.SelectedProfile.options.a_musicvolume;
        
        if (!changeRunning&&tmpSource&&MainGame.Get&&MainGame.Get.CurrentTrigger&&!tmpSource.isPlaying) {
            MainGame.Get.CurrentTrigger = null;
        }
        
        
        if (MainGame.Get.CutsceneRunning)
            MainGame.Get.CurrentTrigger = null;
                
		// After more than 15 seconds of silence, the remembered song and area are forgotten so the
		// next ChangeSong starts from scratch.
		if (tmpSource && !tmpSource.isPlaying&&(lastSong!=null||lastArea!=null)) {
            reinit += Time.deltaTime;
			if (reinit>15.0f)
                ResetAll();
		}
	}
    
    /// <summary>
    /// Clears flags and memory only; tmpSource and any running coroutine are left alone.
    /// </summary>
    public void ResetAll() {
            changeRunning=false;
            lastSong=null;
		    lastArea=null;
            MainGame.Get.CurrentTrigger = null;
            reinit = 0;
            fading = false;
            DisableChanging = false;
    }
    public void Play() {
        if (tmpSource&&!DisableChanging)
            tmpSource.Play();
    }
	public void StopAll() {
        if (tmpSource != null&&!DisableChanging){
            changeRunning = false;
            tmpSource.Stop();
            MainGame.Get.CurrentTrigger = null;
            Destroy(tmpSource);
        }
    }
    public void FadeOut(float fadetime=1.0f) {
        Debug.Log("starting fade");
        if (tmpSource != null&&!DisableChanging) {
            fading = true;
            Debug.Log ("fading");
            StartCoroutine(FadeOutSeq(fadetime));
        }
    }
    
    
    public void ChangeSong(MusicArea area,bool areadisable = false) {
				Debug.Log ("tmpSource" + tmpSource);
				Debug.Log ("DisableChanging"+DisableChanging + " VS changeRunning"+changeRunning);
				Debug.Log("fading"+fading);
			// Same area again 0.2 s after a change, with tmpSource present: every test fails and
			// the call is ignored.
			if (lastArea==null||(area!=lastArea ||nextChange<Time.time)||tmpSource==null) {
					if (!DisableChanging && !fading && !changeRunning) {
						Debug.Log ("Change Song");
						nextChange = Time.time + 0.5f;
						Debug.Log ("Change shall come and disable changing is" + areadisable);
						DisableChanging = areadisable;
						changeRunning = true;
							// Substring match: if the requested clip is already playing, only
							// lastArea is updated and the song is not restarted.
							if (lastSong!=null && lastSong.Contains(area.clipname) && lastArea && tmpSource && tmpSource.isPlaying&&lastArea.clipname.Contains(area.clipname)){
								lastArea = area;
								Debug.Log ("Last area fucked up");
								changeRunning = false;
								return;
							}
					   
						lastSong = area.clipname;
						lastArea = area;
						StartCoroutine(ChangeSongSeq(area));
					}
			}
	}
	
public void ChangeSong(string song,bool areadisable = false) {
    if (song!=lastSong&&!DisableChanging) {
        Debug.Log ("Changing song");
        lastSong = song;
                        
        // The by-name path cancels any fade or crossfade and swaps tracks at once, with no fade.
        StopAllCoroutines();
        if (crossfadeSource) Destroy(crossfadeSource);
        changeRunning = false;
        fading = false;
        Destroy(tmpSource);
        DisableChanging = areadisable;
        tmpSource = gameObject.AddComponent<AudioSource>();
       
            // Resources.Load takes a path without extension, while ReadFolder lists names with
            // ".wav".
            AudioClip clip = Resources.Load(song.Replace(".wav",string.Empty)) as AudioClip;
            
            
        
        if (clip!=null){
            tmpSource.clip = clip;
            // Holds off same-area requests for the length of this clip.
            nextChange = Time.time + clip.length;
            tmpSource.loop = true;
            tmpSource.ignoreListenerVolume=true;
            tmpSource.Play();
        } else {
            Debug.LogError("SONG NOT FOUND:" + song);
        }
    }

}
	IEnumerator FadeOutSeq(float fadeouttime) {
        // Volume falls linearly from the starting level: a 1 s fade at 0.8 gives 0.4 after 0.5 s.
        float tmpvol = tmpSource.volume;

                Debug.Log("Fadeoursequence is trying to go");
		if (tmpSource != null&&!DisableChanging) {
            Debug.Log("tmpsource is more than 0");
            while (tmpSource && fadeouttime > 0.0f) {
           			fadeouttime -= Time.deltaTime;
           			tmpSource.volume = fadeouttime * tmpvol;
           			
           			yield return null;
            }
            Debug.Log("tmpsource is less than 0");
            if (tmpSource) {
            	tmpSource.Stop();
            	Destroy(tmpSource);
            }
        }
        Debug.Log ("Fadeoursequence is done");
        MainGame.Get.CurrentTrigger = null;
        fading = false; 
        yield break;
    }
	
	IEnumerator ChangeSongSeq(MusicArea area) {

        if (area.clipname == "None")
        {
            if (tmpSource != null)
            {
                while (tmpSource && tmpSource.volume > 0.0f)
                {
                    // At 0.25 per second, a source at volume 1.0 needs 4 s to go silent.
                    tmpSource.volume -= Time.deltaTime * 0.25f;
                    yield return null;
                }
            
                if (tmpSource) {
                    tmpSource.Stop();
                    Destroy(tmpSource);
                }
            }
        }
        else 
        {
            if (tmpSource == null)
            {
                tmpSource = gameObject.AddComponent<AudioSource>();

				Debug.Log("Loading:"+area.clipname);

                tmpSource.ignoreListenerVolume = true;
                tmpSource.clip = area.clip;
                tmpSource.loop = true;
                tmpSource.Play();
            }
            else
            {
                // The old source fades fully out before the new one starts and fades in; the two
                // never sound together.
                AudioSource oldSource = tmpSource;
                crossfadeSource = oldSource;
            
                tmpSource = gameObject.AddComponent<AudioSource>();
				tmpSource.volume = 0;

				Debug.Log("Loading:"+area.clipname);
                tmpSource.ignoreListenerVolume = true;
                tmpSource.clip = area.clip;
                tmpSource.loop = true;
                tmpSource.Stop();
                tmpSource.volume = 0;
                while (oldSource && oldSource.volume > 0.0f) {
                    if (oldSource)
                        oldSource.volume -= Time.deltaTime * 0.25f;
                    yield return null;
                }
                if (tmpSource) {
                    tmpSource.Play();
                }
                // The last step can pass the target slightly; Update snaps the volume to the
                // option once changeRunning is false.
                while (tmpSource && tmpSource.volume < MainGame.Get.SelectedProfile.options.a_musicvolume) {
                    if (tmpSource)
                        tmpSource.volume += Time.deltaTime * 0.25f;
                    yield return null;
                }
                Destroy(oldSource);
            }
        }
        
        // Lets Update resume volume syncing and ChangeSong(area) accept new changes.
        changeRunning = false;
	}
}
