using UnityEngine;

/// <summary>
/// Vector3 shortcuts that drop one axis, for measuring on a plane.
/// </summary>
public static class Extend
{
	/// <summary>
	/// The ground-plane part: (x, z).
	/// </summary>
	public static Vector2 xz(this Vector3 v){
		return new Vector2(v.x, v.z);
	}
	
	/// <summary>
	/// The screen-plane part: (x, y).
	/// </summary>
	public static Vector2 xy(this Vector3 v){
		return new Vector2(v.x, v.y);
	}
}
