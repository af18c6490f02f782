// Stand-in for the Standard Assets image effects that the game puts on its cameras: blur,
// vignetting (with chromatic aberration), motion blur, radial blur, colour correction curves,
// SSAO, ambient obscurance and FXAA. Nothing is drawn, so each one only keeps the settings that
// the scripts set and read, and its enabled flag.
using UnityEngine;

/// <summary>Full-screen blur behind the menus; blurSpread is ramped up by the scripts.</summary>
public class BlurEffect : MonoBehaviour {
    public float blurSpread = 0.6f;
}

/// <summary>Vignette, edge blur and chromatic aberration; the scripts pulse and fade these.</summary>
public class Vignetting : MonoBehaviour {
    public float intensity = 0.375f;
    public float chromaticAberration = 0.2f;
    public float blur = 0.1f;
    public float blurSpread = 0.75f;
}

/// <summary>Accumulation motion blur; blurAmount is faded out by the scripts.</summary>
public class MotionBlur : MonoBehaviour {
    public float blurAmount = 0.8f;
}

/// <summary>Radial (zoom) blur from the screen centre, used for explosions.</summary>
public class RadialBlur : MonoBehaviour {
    public float blurStrength = 2.2f;
    public float blurWidth = 1f;
}

/// <summary>Colour grading by curves; the scripts only switch it on and off.</summary>
public class ColorCorrectionCurves : MonoBehaviour { }

/// <summary>Screen-space ambient occlusion; the scripts only remove it in favour of SSAOPro.</summary>
public class SSAOEffect : MonoBehaviour { }

/// <summary>Ambient obscurance; the scripts only remove it in favour of SSAOPro.</summary>
public class AmbientObscurance : MonoBehaviour { }

/// <summary>FXAA anti-aliasing; the scripts only switch it on and off from the options.</summary>
public class AntialiasingAsPostEffect : MonoBehaviour { }
