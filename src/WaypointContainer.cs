/*
 * Holds a plain list of Waypoint components; it has no behaviour.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaypointContainer : MonoBehaviour {
	public List<Waypoint> Waypoints = new List<Waypoint>();
}
