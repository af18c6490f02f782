// Stand-in for AVProWindowsMediaGUIDisplay, AVPro's component that draws the movie over the screen
// (see AVProWindowsMediaMovie.cs). Nothing is drawn: it keeps the tint and blending that
// CutsceneHandler fades out at the end of a cutscene.
using UnityEngine;

public class AVProWindowsMediaGUIDisplay : MonoBehaviour {
    public bool _alphaBlend;
    public Color _color = Color.white;
}
