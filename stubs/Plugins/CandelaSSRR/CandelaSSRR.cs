// Stand-in for Candela SSRR, the screen-space reflections on the main camera. Nothing is drawn;
// the options only switch it on and off (reflection quality 0 is off).
using UnityEngine;

public class CandelaSSRR : MonoBehaviour { }
