// Stand-in for Hackable, the limb-slicing asset's component on a character that can be cut up
// (see LimbHacker.cs): the bones that may be severed, the prefab that pieces are made from and the
// way cut surfaces are filled.
using System.Collections.Generic;
using UnityEngine;

public class Hackable : MonoBehaviour {
    /// <summary>The bones at which the character can be cut.</summary>
    public List<Transform> severables = new List<Transform>();
    /// <summary>The version of the character that cut-off pieces are made from.</summary>
    public Object alternatePrefab;
    public LimbHacker.Infill infillMode = LimbHacker.Infill.Sloppy;
}
