// Stand-in for the "CC_" colour effects (Colorful): brightness/contrast/gamma, added to the main
// camera with the gamma from the options, and the wiggle distortion that MouseLook removes.
// Nothing is drawn; they keep their settings.
using UnityEngine;

public class CC_BrightnessContrastGamma : MonoBehaviour {
    /// <summary>1 leaves the picture unchanged; the options slider goes from 0 to 2.</summary>
    public float gamma = 1f;
}

public class CC_Wiggle : MonoBehaviour { }
