// Stand-in for AVPro Windows Media: AVProWindowsMediaMovie (the movie player component on the main
// camera), AVProWindowsMedia (its loaded movie, MovieInstance) and AVProWindowsMediaGUIDisplay (the
// component that draws the movie full screen). Nothing is decoded or drawn, but the frames are
// counted: a loaded movie advances in real (unscaled) time at its frame rate while it plays, so
// DisplayFrame, DurationFrames, IsPlaying and IsFinishedPlaying behave as the scripts expect.
//
// The movie file is _folder + "/" + _filename (just _filename when _folder is empty), relative to
// the working directory, as the scripts build the subtitle paths beside it. LoadMovie returns
// false and MovieInstance stays null ("not loaded") when that file is absent or is not a Windows
// Media (ASF) file; the length and frame rate of a loaded movie come from its ASF header.
using System;
using System.IO;
using UnityEngine;

public class AVProWindowsMediaMovie : MonoBehaviour {
    public string _folder = "";
    public string _filename = "";
    public float _volume = 1f;

    /// <summary>The loaded movie; null while none is loaded.</summary>
    public AVProWindowsMedia MovieInstance { get; private set; }

    static readonly System.Collections.Generic.HashSet<string> warned = new System.Collections.Generic.HashSet<string>();

    /// <summary>Loads the movie file; with autoPlay it starts playing at once. A missing file is reported once.</summary>
    public bool LoadMovie(bool autoPlay) {
        UnloadMovie();
        string path = string.IsNullOrEmpty(_folder) ? _filename ?? "" : _folder + "/" + _filename;
        AVProWindowsMedia movie = AVProWindowsMedia.Open(path);
        if (movie == null) {
            if (warned.Add(path)) Debug.LogWarning("AVProWindowsMedia: could not load " + path);
            return false;
        }
        MovieInstance = movie;
        if (autoPlay) movie.Play();
        return true;
    }

    public void Play() { if (MovieInstance != null) MovieInstance.Play(); }

    public void UnloadMovie() { MovieInstance = null; }

    void Update() { if (MovieInstance != null) MovieInstance.Advance(Time.unscaledDeltaTime); }
}

/// <summary>A loaded movie: its length in frames and the frame on show.</summary>
public class AVProWindowsMedia {
    readonly float frameRate;
    float time;

    AVProWindowsMedia(uint durationFrames, float frameRate) { DurationFrames = durationFrames; this.frameRate = frameRate; }

    // Frames shown so far; the small margin keeps summed frame steps from landing just short.
    float Frames { get { return time * frameRate + 1e-3f; } }

    public uint DurationFrames { get; private set; }
    public int DisplayFrame { get { return Math.Min((int)Frames, (int)Math.Max(DurationFrames, 1u) - 1); } }
    public bool IsPlaying { get; private set; }
    public bool IsFinishedPlaying { get { return Frames >= DurationFrames; } }

    internal void Play() { IsPlaying = !IsFinishedPlaying; }

    internal void Advance(float seconds) {
        if (!IsPlaying) return;
        time += seconds;
        if (IsFinishedPlaying) IsPlaying = false;
    }

    // ASF header objects: the header itself, File Properties (play duration and preroll) and
    // Extended Stream Properties (average time per frame), GUIDs as stored in the file.
    static readonly Guid HeaderId = new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C");
    static readonly Guid FilePropertiesId = new Guid("8CABDCA1-A947-11CF-8EE4-00C00C205365");
    static readonly Guid ExtendedStreamPropertiesId = new Guid("14E6A5CB-C672-4332-8399-A96952065B5A");

    /// <summary>Reads the movie's ASF header; null when the file is absent or not a movie.</summary>
    internal static AVProWindowsMedia Open(string path) {
        if (!File.Exists(path)) return null;
        byte[] head = new byte[256 * 1024];
        int length;
        using (FileStream f = File.OpenRead(path)) length = f.Read(head, 0, head.Length);
        if (length < 30 || new Guid(Slice(head, 0, 16)) != HeaderId) return null;
        double seconds = -1, frameTime = 0;
        for (int i = 0; i + 16 <= length; i++) {
            if (head[i] != 0xA1 && head[i] != 0xCB) continue; // first bytes of the two GUIDs
            Guid id = new Guid(Slice(head, i, 16));
            if (id == FilePropertiesId && i + 88 <= length)
                seconds = BitConverter.ToUInt64(head, i + 64) / 1e7 - BitConverter.ToUInt64(head, i + 80) / 1e3;
            else if (id == ExtendedStreamPropertiesId && i + 84 <= length && frameTime == 0)
                frameTime = BitConverter.ToUInt64(head, i + 76) / 1e7;
        }
        if (seconds < 0) return null;
        float rate = frameTime > 0 ? (float)(1 / frameTime) : 30f;
        return new AVProWindowsMedia((uint)Math.Round(seconds * rate), rate);
    }

    static byte[] Slice(byte[] data, int start, int count) {
        byte[] part = new byte[count];
        Array.Copy(data, start, part, 0, count);
        return part;
    }
}
