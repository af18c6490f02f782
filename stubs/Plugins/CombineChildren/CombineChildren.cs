// Stand-in for CombineChildren (Standard Assets), which merges the meshes of an object's children
// into one to save draw calls. ParticleCollisions calls Combine on its decal container now and
// then. Nothing is drawn here, so there is nothing to merge: the children stay as they are.
using UnityEngine;

public class CombineChildren : MonoBehaviour {
    public void Combine() { }
}
