/*
 * Plays random clips through an AudioSource on triggers, on collisions or at start, and while a
 * clip plays it tells nearby colliders on the enemy hearing mask. Start records the source's
 * volume and then mutes it. Update waits two seconds after the level loads, matches the volume to
 * the profile's effects setting and sends SoundPlayed. SoundPlay picks a clip, restores
 * startVolume, matches pitch to the time scale and sets nextClip so repeated contacts don't
 * retrigger at once. Emitters owned by the player stay silent while the player sneaks, and running
 * sets their range.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class SoundEmit : MonoBehaviour
{
    /// <summary>
    /// Trigger and collision events won't restart the sound before this time, unless a fast
    /// collision overrides it.
    /// </summary>
    float nextClip = 0f;

    AudioSource source;

    #region Variable
    public bool playerEnabled;
    public int otherLayerMask;
    public bool playerSounds = false;
    public bool PlayOnAwake;
    public bool loop;
    /// <summary>
    /// Index of the last clip picked, which GetRandomClip uses to avoid playing the same clip twice
    /// in a row.
    /// </summary>
    int lastRandom = 0;

    public float startVolume;
    public List<AudioClip> clips = new List<AudioClip>();
    #endregion
    //=========================
    #region Start
    void Start()
    {
        if(!GetComponent<AudioSource>())
        {
            gameObject.AddComponent<AudioSource>();
        }
        source = GetComponent<AudioSource>();
        // startVolume keeps the volume set on the source before it is muted here, and both
        // SoundPlay and the hearing radius use it.
        startVolume = source.volume;
        source.loop = loop;        
        source.playOnAwake = false;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.maxDistance = range;
        source.volume = 0;
        source.Stop();
        // Emitters under the player's root count as player sounds, which sneaking mutes.
        if ((Player.Get) && transform.root.transform == Player.Get.transform)
            playerSounds = true;

        // An emitter with no clips of its own shares Audio's default list as the same object, not
        // a copy.
        if (clips.Count == 0 && Audio.Get)
            clips = Audio.Get.DefaultThuds;

        if (PlayOnAwake)
            SoundPlay();
    }
    void OnEnable()
    {
    }
    #endregion
    //=========================
    #region Update
    void Update()
    {
        if (Time.timeSinceLevelLoad < 2f)
            return;

        // A PlayOnAwake emitter that already played in Start plays once more here after the
        // two-second delay, and then the flag is cleared.
        if (PlayOnAwake)
        {
            SoundPlay();
            PlayOnAwake = false;
        }

        // This runs every frame after the delay, so the profile's effects volume replaces the
        // startVolume that SoundPlay applies.
        if (MainGame.Get && source.volume != MainGame.Get.SelectedProfile.options.a_sfxvolume)
        {
            source.volume = MainGame.Get.SelectedProfile.options.a_sfxvolume;
        }

        if (playerEnabled && source && source.isPlaying && MainGame.Get)
        {
            Collider[] hitColliders = null;

            // The hearing radius scales with the emitter's own volume: range 5 at volume 0.6 reaches 3
            // units. Roots without a SoundPlayed method are ignored.
            hitColliders = Physics.OverlapSphere(transform.position, range * startVolume, MainGame.Get.EnemyHearMask);

            foreach (Collider c in hitColliders)
            {
                c.transform.root.SendMessage("SoundPlayed", transform, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    #endregion
    //=========================
    #region SoundPlay
    void SoundPlay()
    {
        if (!Player.Get)
            return;

        // Sounds without PlayOnAwake are dropped during the first quarter second of the level.
        if (Time.timeSinceLevelLoad < 0.25f && !PlayOnAwake)
            return;

        if (playerSounds && Player.Get.sneaking)
            return;

        if (!source)
            source = gameObject.GetComponent<AudioSource>();

        if (!source)
            return;

        if (clips.Count > 0)
            source.clip = GetRandomClip();

        if (MainGame.Get)
            source.volume = startVolume;

        // Pitch follows Time.timeScale, so a time scale of 0.5 plays the clip at half pitch.
        source.pitch = Time.timeScale;
        source.Play();
        // nextClip is set twice the clip length ahead. For example, a 0.4 s clip blocks triggers
        // and slow collisions from replaying it for 0.8 s.
        if (source.clip)
            nextClip = Time.time + source.clip.length * 2f;

        if (Player.Get)
            Player.Get.SoundLevel = SoundLevel;
    }
    /// <summary>
    /// Integer Random.Range excludes its upper bound, so r falls in 0 to Count-1. It draws again
    /// until the pick differs from the last one, and a single clip is returned directly.
    /// </summary>
    AudioClip GetRandomClip()
    {
        int r = Random.Range(0, clips.Count);
        if (r != lastRandom || clips.Count == 1)
        {
            lastRandom = r;
            return clips[r]; 
        }
        else
            return GetRandomClip();
    }

    #region Debug

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        if (source && source.isPlaying)
        {
            Gizmos.DrawWireSphere(transform.position, range * audio.volume);
        }
    }
    #endregion
    #endregion
    #region TriggerEvent
    void OnTriggerEnter(Collider other)
    {
        // No sound plays when both bodies are nearly still, with this one below 0.2 and the other
        // below 0.1.
        if (rigidbody && other.rigidbody)
        {
            if (rigidbody.velocity.magnitude < 0.2f)
            {
                if (other.rigidbody.velocity.magnitude < 0.1f)
                {
                    return;
                }
            }
        }
        if (playerSounds && Player.Get)
        {
            // Running doubles a player sound's range from 5 to 10, which also widens the hearing
            // sphere in Update.
            if (Player.Get.running)
                range = 10f;
            else
                range = 5f;
        }
        // Only colliders on layer 14 start the sound, and only once nextClip has passed.
        if (other.gameObject.layer == 14 && Time.time > nextClip)
        {
            SoundPlay();
        }
    }
    #endregion
    #region CollisionEvent
    void OnCollisionEnter(Collision other)
    {
        if (!Player.Get)
            return;

        if (other.transform.root.transform == Player.Get.transform && Player.Get.sneaking)
            return;

        // A collision plays the sound once nextClip has passed, or at any time while this body
        // moves faster than 0.5.
        if (Time.time > nextClip || (rigidbody &&  rigidbody.velocity.magnitude > 0.5f))
        {
            SoundPlay();
        }        
    }
    void OnCollisionStay(Collision other)
    {
        if (!rigidbody || !Player.Get)
            return;

        // Sustained contact replays the sound only while the body moves faster than 0.2 and
        // nextClip has passed.
        if (rigidbody.velocity.magnitude > 0.2f && Time.time > nextClip)
        {            
            SoundPlay();
        }    
    }
    #endregion
    #region Functions
    /// <summary>
    /// Reports whether the source is playing, except that a player sound counts as silent while the
    /// player sneaks.
    /// </summary>
    public bool isEmitting()
    {
        if (playerSounds && Player.Get.sneaking)
            return false;
        else
            return source.isPlaying;
    }
    #endregion


    public int SoundLevel = 1;
    public float range = 5f;
}
