/*
 * Serializable record holding an integer id and a float angle.
 */
using UnityEngine;

[System.Serializable]
public class ParentSkill {
	public int id;
	
	public float aAngle;
}
