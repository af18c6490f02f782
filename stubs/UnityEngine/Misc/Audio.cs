// Stand-in for Unity's audio: AudioSource, AudioClip, AudioListener, AudioLowPassFilter. Nothing is heard; a source plays for its clip's length (over pitch) on the unscaled clock, which AudioListener.pause holds.
using System;

namespace UnityEngine {
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public sealed class AudioClip : Object {
        int sampleCount = 44100, sampleRate = 44100;

        // A blank clip is the placeholder for missing sound: one silent second.
        public AudioClip() { }

        public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; } }
    }

    public sealed class AudioListener : Behaviour {
        static bool paused;
        static float pausedSince, pausedTotal, lastRaw;

        public static float volume = 1f;
        public static bool pause {
            get { return paused; }
            set {
                if (value == paused) return;
                float now = Raw();
                if (value) pausedSince = now; else pausedTotal += now - pausedSince;
                paused = value;
            }
        }

        static float Raw() {
            float now = Time.unscaledTime;
            if (now < lastRaw) { pausedTotal = 0f; pausedSince = now; }
            lastRaw = now;
            return now;
        }
        // Seconds of audio time: the unscaled clock less the time spent paused.
        internal static float Clock() { float now = Raw(); return (paused ? pausedSince : now) - pausedTotal; }
        internal static void ResetState() { paused = false; pausedSince = pausedTotal = lastRaw = 0f; volume = 1f; }
    }

    public sealed class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool ignoreListenerVolume;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

        float pitchValue = 1f;
        bool playing, paused;
        float position, syncedAt;

        public float pitch { get { return pitchValue; } set { Sync(); pitchValue = value; } }

        public bool isPlaying { get { Sync(); return playing && !paused; } }
        public float time {
            get { Sync(); return position; }
            set { Sync(); position = clip == null ? 0f : Mathf.Clamp(value, 0f, clip.length); }
        }

        public void Play() {
            Sync();
            if (clip == null || !enabled || gameObject == null || !gameObject.activeInHierarchy) return;
            if (playing && !paused) position = pitchValue < 0f ? clip.length : 0f;
            else if (!paused && pitchValue < 0f && position <= 0f) position = clip.length;
            playing = true;
            paused = false;
        }
        public void Pause() { Sync(); if (playing) paused = true; }
        public void Stop() { Sync(); playing = paused = false; position = 0f; }

        // The scripts read the spectrum for lip sync; every clip is silent, so it is all zeros.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }

        // Brings the play position up to the audio clock; a clip that is not looping ends (and
        // rewinds) when the position passes its end.
        void Sync() {
            float now = AudioListener.Clock();
            float elapsed = now - syncedAt;
            syncedAt = now;
            if (!playing) return;
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy || destroyed || clip == null) { playing = paused = false; position = 0f; return; }
            if (paused || elapsed <= 0f) return;
            float len = clip.length;
            position += elapsed * pitchValue;
            if (position >= 0f && position < len) return;
            if (loop && len > 0f) { position %= len; if (position < 0f) position += len; }
            else { playing = false; position = 0f; }
        }
    }

    public sealed class AudioLowPassFilter : Behaviour {
        public float cutoffFrequency = 5000f;
    }
}
