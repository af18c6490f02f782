using UnityEngine;

/// <summary>
/// Cubic Bezier curve from p0 to p3, pulled towards the control points p1 and p2.
/// </summary>
public class Bezier
{
	public Vector3 p0;
	public Vector3 p1;
	public Vector3 p2;
	public Vector3 p3;
	
	public Bezier(Vector3 _p0, Vector3 _p1, Vector3 _p2, Vector3 _p3){
		p0 = _p0;
		p1 = _p1;
		p2 = _p2;
		p3 = _p3;
	}
	
	/// <summary>
	/// The point at t, where t = 0 is p0 and t = 1 is p3.
	/// </summary>
	public Vector3 GetPointAtTime(float t){
		float u = 1f - t;
		return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
	}
}
