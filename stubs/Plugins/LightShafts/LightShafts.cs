// Stand-in for the Light Shafts effect placed on lights in the levels. Nothing is drawn; the
// options find every instance and switch it on or off.
using UnityEngine;

public class LightShafts : MonoBehaviour { }
