using UnityEngine;

/// <summary>
/// Serializable lets Unity save and edit Line fields inside other objects.
/// </summary>
[System.Serializable]
public class Line 
{
	public Transform who;
	
	public Transform target;
	
	public GameObject waypoint;
	
	public float delay;
	
	public int selected;
	
	public int targetnum;
	
	/// <summary>
	/// Starts non-null, so each new Line holds a VoiceLine.
	/// </summary>
	public VoiceLine line = new VoiceLine();

	public int uniquehash;
}
