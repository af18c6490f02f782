/*
 * Serializable float triple, filled implicitly from a Vector3 and turned back into one by
 * ToVector3.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct Vec3
{
	public float x;	
	public float y;	
	public float z;
	
	public Vec3(float _x, float _y, float _z){
		x = _x;
		y = _y;
		z = _z;
	}
	
	public Vector3 ToVector3(){
		return new Vector3(x, y, z);
	}
	
	public static implicit operator Vec3 (Vector3 v){
    	return new Vec3(v.x, v.y, v.z);
    }
}
