/*
 * Drives a facial Animator layer from the loudness of a narrow frequency band of an audio source,
 * and shows timed subtitle lines while that source plays. Start allocates the spectrum buffer and
 * parses the subtitle asset into a list. Each Update either borrows a source from a sibling
 * EnemyScript or BossScript or, while the source plays, runs band volume through a moving average
 * and a lerp into the layer weight, then shows due subtitles in order.
 */
using UnityEngine;
using System.Collections.Generic;

public class LipSync : MonoBehaviour
{
    private float[] freqData;
    private float[] filter;
    private float filterSum;
    private int posFilter;
    private int qSamples;
    private int nSamples = 256;
    private int fMax = 44000;
    private int sizeFilter = 5;
    public int FacialLayer = 2;
    public AudioSource SpeakSource;
    private Animator animator;
    [HideInInspector]
    public float volume = 40;
    [HideInInspector]
    public float frqLow = 100;
    [HideInInspector]
    public float frqHigh = 150;
    private float mouthOpen = 0f;
    public float multiplier = 0.75f;
    public TextAsset subs;
    int cursub = 0;
    public List<CutSubtitle> Subtitles = new List<CutSubtitle>();

    void Start()
    {
        animator = GetComponent<Animator>();
        freqData = new float[nSamples];
        ReadSubtitles();
    }

    void FacialAnimations()
    {
        if (animator != null)
        {
            // The lerp eases the mouth toward the scaled, smoothed band volume rather than jumping
            // frame to frame.
            mouthOpen = Mathf.Lerp(mouthOpen, MovingAverage(BandVol(frqLow, frqHigh)) * 75f, Time.deltaTime * 15f);
            if (!SpeakSource.isPlaying)
                mouthOpen = 0;
            animator.SetLayerWeight(FacialLayer, Mathf.Clamp01(mouthOpen * multiplier));
        }
    }

    float BandVol(float fLow, float fHigh)
    {
        fLow = Mathf.Clamp(fLow, 20, fMax);
        fHigh = Mathf.Clamp(fHigh, fLow, fMax);
        SpeakSource.GetSpectrumData(freqData, 0, FFTWindow.BlackmanHarris);
        // Bins span 0 to fMax, so the index is frequency times 256 over 44000. With the defaults,
        // 100 Hz and 150 Hz both floor to bin 0, so only that one bin is read.
        int firstBin = (int)Mathf.Floor(fLow * nSamples / fMax);
        int lastBin = (int)Mathf.Floor(fHigh * nSamples / fMax);
        float sum = 0;
        for (int i = firstBin; i <= lastBin; i++)
        {
            sum += freqData[i];
        }
        // fHigh is clamped to at least fLow, so lastBin >= firstBin and the divisor is at least 1.
        return sum / (lastBin - firstBin + 1);
    }

    /// <summary>
    /// Keeps a running mean over a 5-slot ring buffer. qSamples counts the filled slots, capped at
    /// 5, so early calls average only real samples. For example, a first sample of 0.2 returns 0.2.
    /// Once the buffer is full, each new sample subtracts the value it overwrites.
    /// </summary>
    float MovingAverage(float sample)
    {
        if (qSamples == 0)
            filter = new float[sizeFilter];
        filterSum += sample - filter[posFilter];
        filter[posFilter++] = sample;
        if (posFilter > qSamples)
            qSamples = posFilter;
        posFilter = posFilter % sizeFilter;
        return (filterSum / qSamples);
    }

    void Update()
    {
        if (!SpeakSource)
        {
            // Once a source is assigned, nothing else runs this frame, so animation begins on the
            // next Update.
            if (GetComponent<EnemyScript>())
            {
                SpeakSource = GetComponent<EnemyScript>().SpeakSource;
            }
            else if (GetComponent<BossScript>())
            {
                SpeakSource = GetComponent<BossScript>().SpeakSource;
            }
            else
                return;
        }
        else if (SpeakSource.isPlaying)
        {
            FacialAnimations();
            if (subs)
                CheckSub();
        }

    }
    void RunVoice()
    {
        if (SpeakSource)
        {
            if (!SpeakSource.isPlaying)
            {
                SpeakSource.Play();
            }
        }
    }

    void CheckSub()
    {
        // Shows at most one line per frame. Each entry's parsed number is compared with playback
        // time in seconds.
        if (Subtitles.Count > cursub && SpeakSource.time >= Subtitles[cursub].frame)
        {
            MainGame.Get.Subtitles(Subtitles[cursub++].text,
                               185, true);
        }
    }
    void ReadSubtitles()
    {
        if (subs != null)
        {
            string subsource = subs.text;
            string[] substr = subsource.Split('\n');
            foreach (string s in substr)
            {
                // Expects lines shaped as number|text. Lines without a bar are skipped, and any
                // text after a second bar is dropped.
                string[] subpard = s.Split('|');
                if (subpard.Length > 1)
                {
                    CutSubtitle csubbed = new CutSubtitle();
                    // A failed parse leaves the number at 0, so that line shows as soon as
                    // playback starts.
                    int.TryParse(subpard[0], out csubbed.frame);
                    csubbed.text = subpard[1];
                    Subtitles.Add(csubbed);
                    Debug.Log("Added line: " + csubbed.text);
                }
            }
        }
        else
        {
            Debug.Log("Couldn not find subtitle file");
        }
    }
}
