/*
 * Freezes the AudioSources on its own GameObject whenever the main menu state leaves GAME, and
 * restarts them when GAME returns. Pause records each playing source and its playback time. Resume
 * restores that time on every source that still exists and then clears the list. The paused flag
 * makes each step run once per change of state, and nothing happens while MainMenu.Get is missing.
 */
using UnityEngine;
using System.Collections.Generic;

//Simple script to pause all sound when not playing
public class AudioSpeedFix : MonoBehaviour
{


    public class AudioHolder
    {
        public AudioSource source;
        public float pauseTime;
        public bool paused;

    }

    public List<AudioHolder> holders = new List<AudioHolder>();

    public bool paused;

    void Pause()
    {
        AudioSource[] sources = gameObject.GetComponents<AudioSource>();
        foreach (AudioSource a in sources)
        {
            if (a.isPlaying)
            {
                AudioHolder h = new AudioHolder();
                h.source = a;
                h.pauseTime = a.time;
                h.paused = true;
                holders.Add(h);
                a.Pause();
            }
        }
        paused = true;
    }

    void Resume()
    {
        foreach (AudioHolder h in holders)
        {
            if (h.source)
            {
                // Sets the time back to the recorded position before Play, so playback continues
                // where it was paused.
                h.source.time = h.pauseTime;
                h.source.Play();
                h.paused = false;
            }
        }
        holders.Clear();
        paused = false;
    }


    void Update()
    {

        if (!MainMenu.Get)
            return;

        if (MainMenu.Get.state != MainMenu.State.GAME)
        {
            if (!paused)
                Pause();
        }
        else
        {
            if (paused)
                Resume();
        }



    }
}
