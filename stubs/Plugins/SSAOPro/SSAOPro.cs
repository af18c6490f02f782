// Stand-in for SSAO Pro, the ambient occlusion effect that the options put on the main camera.
// Nothing is drawn: it keeps the settings that MainMenu applies.
using UnityEngine;

public class SSAOPro : MonoBehaviour {
    /// <summary>How the occlusion is smoothed; the game picks Bilateral.</summary>
    public enum BlurMode { None, Bilateral }

    public float Intensity = 1f;
    public float Radius = 0.1f;
    public float Distance = 1f;
    public float Bias = 0.1f;
    public BlurMode Blur = BlurMode.None;
    public bool BlurDownsampling;
}
