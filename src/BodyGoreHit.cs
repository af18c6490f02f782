/*
 * Adds blood splashes and skinned blood decals to a character hit by attacks. Start instantiates a
 * decals prefab, using MainGame's skinned blood decal when none is assigned, and builds the decal
 * mesh and cutter. SpawnBloodEffect runs Start again if the component was disabled, keeps at most
 * 50 projectors by dropping the oldest, and projects a new decal near the hit. It then rebuilds
 * the decal geometry against the character's skinned mesh and moves to the next UV rectangle.
 * OnDisable destroys the decals instance, so re-enabling through SpawnBloodEffect creates a fresh
 * one.
 */
using UnityEngine;
using System.Collections.Generic;
using Edelweiss.DecalSystem;

public class BodyGoreHit : MonoBehaviour
{

    public GameObject decalsPrefab;
    DS_SkinnedDecals m_Decals;
    SkinnedDecalsMesh m_DecalsMesh;
    SkinnedDecalsMeshCutter m_DecalsMeshCutter;
    List<SkinnedDecalProjector> m_DecalProjectors = new List<SkinnedDecalProjector>();
    int m_UVRectangleIndex;
    public bool particlesEnabled = true;

    public float decalProjectorOffset = -1;
    Vector3 decalProjectorScale = new Vector3(0.5f, 2.0f, 0.5f);
    public float cullingAngle = 180;
    public float meshOffset = 0.005f;
    // -----------------
    void NextUVRectangleIndex()
    {
        // Cycles through the decal atlas rectangles, so consecutive decals vary; with four
        // rectangles the index goes 0, 1, 2, 3, 0.
        m_UVRectangleIndex++;
        if (m_UVRectangleIndex >= m_Decals.CurrentUvRectangles.Length)
        {
            m_UVRectangleIndex = 0;
        }
    }

    // -----------------
    void Start()
    {
        // Keeps a second Start call from creating another decals instance while the current one
        // still exists.
        if (m_Decals)
        {
            return;
        }

        if (!decalsPrefab)
        {
            decalsPrefab = MainGame.Get.SkinnedBloodDecal.gameObject;
        }

        GameObject decalsInstance = Instantiate(decalsPrefab) as GameObject;
        m_Decals = decalsInstance.GetComponentInChildren<DS_SkinnedDecals>();

        if (m_Decals == null)
        {
            Debug.LogError("The 'decalsPrefab' does not contain a 'DS_SkinnedDecals' instance!");
            return;
        }

        // -----------------

        m_DecalsMesh = new SkinnedDecalsMesh(m_Decals);
        m_DecalsMeshCutter = new SkinnedDecalsMeshCutter();

        // Decal meshes needs update after mesh addition to the 'DecalsMesh' instance.
        m_Decals.UpdateDecalsMeshes(m_DecalsMesh);

    }
    // -----------------
    public void RemoveAll()
    {
        // Removes the projectors from the end of the list, then rebuilds the meshes once after all
        // are gone.
        while (m_DecalProjectors.Count > 0)
        {
            SkinnedDecalProjector decalProjector = m_DecalProjectors[m_DecalProjectors.Count - 1];
            m_DecalsMesh.RemoveProjector(decalProjector);
            m_DecalProjectors.RemoveAt(m_DecalProjectors.Count - 1);
        }
        // Decal meshes needs update after mesh addition to the 'DecalsMesh' instance.
        m_Decals.UpdateDecalsMeshes(m_DecalsMesh);
    }

    public void SpawnBlood(Vector3 pos,Vector3 dir,Transform trans)
    {
        // Starts the splash 0.1 units back along dir; LookAt then replaces the initial rotation so
        // the splash faces along dir. Parenting it to trans makes it follow the hit bone.
        Transform tras = Instantiate(MainGame.Get.BloodSplash, pos - dir * 0.1f, Quaternion.Euler(dir)) as Transform;
        tras.LookAt(pos + dir);
        tras.transform.parent = trans;

    }

    void OnDisable() {
        if (m_Decals) {
            Destroy(m_Decals.gameObject);
        }
    }
    public void SpawnBloodEffect(Vector3 pos, Vector3 normal, Transform trans,bool spawnBlood) {

        // A disabled component may have had its decals destroyed in OnDisable, so Start rebuilds
        // them before the decal is added.
        if (!this.enabled) {
            Start();
            enabled = true;
        }

        // Caps the list at 50 by dropping the oldest projector first, so the newest hits stay
        // visible.
        if (m_DecalProjectors.Count >= 50) {
            SkinnedDecalProjector projectorX = m_DecalProjectors[0];
            m_DecalProjectors.RemoveAt(0);
            m_DecalsMesh.RemoveProjector(projectorX);
            Debug.Log("Too Many Projectors");
        }

        // With the default offset of -1 this gives pos + 0.1 × normal, placing the projector 0.1
        // units outside the surface.
        Vector3 pos2 = pos - normal.normalized * decalProjectorOffset* 0.1f;
        Quaternion rot = ProjectorRotationUtility.ProjectorRotation(Camera.main.transform.forward, Vector3.up);

        if (particlesEnabled && spawnBlood) SpawnBlood(pos, normal, trans); 
        
        // A random yaw around the projection axis keeps repeated decals from lining up.
        Quaternion random = Quaternion.Euler(0,Random.Range(0f,360f),0);

        rot *= random;
               
        SkinnedMeshRenderer skin = trans.root.GetComponentInChildren<SkinnedMeshRenderer>();
       
        if (skin != null)
        {
            Mesh sharedMesh = null;
           

            sharedMesh = skin.sharedMesh;

            if (sharedMesh != null && m_DecalsMesh != null)
            {
                SkinnedDecalProjector projector = new SkinnedDecalProjector(pos2, rot, decalProjectorScale, cullingAngle, meshOffset, m_UVRectangleIndex, m_UVRectangleIndex);
                m_DecalProjectors.Add(projector);
                m_DecalsMesh.AddProjector(projector);

                Matrix4x4 worldToLocal = trans.root.renderer.transform.worldToLocalMatrix;
                Matrix4x4 localToWorld = trans.root.renderer.transform.localToWorldMatrix;


                // Adds the skinned mesh with its bones so the decal geometry follows the animated
                // skin, then cuts that geometry to the projector volume before the vertex offset
                // and mesh update.
                m_DecalsMesh.Add(sharedMesh, skin.bones, skin.quality, worldToLocal, localToWorld);
                m_DecalsMeshCutter.CutDecalsPlanes(m_DecalsMesh);
                // Decal meshes needs update after vertices offseting so that the decals distances from the original
                // mesh can be recalculated.
                m_DecalsMesh.OffsetActiveProjectorVertices();
                // Decal meshes needs update after mesh addition to the 'DecalsMesh' instance.
                m_Decals.UpdateDecalsMeshes(m_DecalsMesh);
                NextUVRectangleIndex();
            }
        }

    }
}
