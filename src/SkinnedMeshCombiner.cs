/*
 * Merges the child skinned meshes, except those whose names contain "body", into one
 * SkinnedMeshRenderer on this object. For each child, Combine bakes the current pose into vertices
 * and shifts its bone and triangle indices by the totals of earlier children. It keeps one
 * material per submesh and then destroys the child. The collected lists build a single mesh with
 * one submesh for each source submesh, and the bind poses are computed from the gathered bones
 * relative to this transform. The object sits at its local origin during the work, and its world
 * position is restored at the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinnedMeshCombiner : MonoBehaviour
{
    public bool combined = false;
	public void Combine()
	{
        combined = true;
		Vector3 position = transform.position;
		// The work happens at the local origin so the baked vertices and bind poses are relative
		// to the parent; the saved position is put back at the end.
		transform.localPosition = Vector3.zero;
		SkinnedMeshRenderer[] smr = GetComponentsInChildren<SkinnedMeshRenderer>();

        List<Transform> boneslist = new List<Transform>();
		List<BoneWeight> weights = new List<BoneWeight>();
        List<Material> materials = new List<Material>();
        List<Vector3> verticesList = new List<Vector3>();
        List<Vector3> normalsList = new List<Vector3>();
        List<Vector2> uvList = new List<Vector2>();
        List<Vector4> tangentsList = new List<Vector4>();
        List<int[]> submeshTrianglesList = new List<int[]>();

        int totalSubmeshes = 0;
        int totalRenderers = 0;

		int boneOffset = 0;
        int verticeOffset = 0;

		for (int i = 0; i < smr.Length; i++)
		{
			// The name test ignores case, and skipped renderers keep their own mesh and are not
			// destroyed.
			if (smr[i].transform.name.ToLower().Contains("body"))
				continue;						

			SkinnedMeshRenderer renderer = smr[i];
			renderer.transform.localScale = Vector3.one;
            BoneWeight[] meshWeights = renderer.sharedMesh.boneWeights;

			foreach (BoneWeight w in meshWeights)
			{
				BoneWeight weight = w;
				// Bone indices point into this renderer's own bones array, and adding boneOffset
				// maps them into the combined list. For example, with 20 bones from earlier
				// renderers, index 3 becomes 23.
				weight.boneIndex0 += boneOffset;
				weight.boneIndex1 += boneOffset;
				weight.boneIndex2 += boneOffset;
				weight.boneIndex3 += boneOffset;
				weights.Add(weight);
			}

			boneOffset += renderer.bones.Length;

			renderer.transform.localScale = Vector3.one;
			// Scale and rotation are set before baking because BakeMesh captures the renderer as
			// it is currently posed.
			renderer.transform.rotation = Quaternion.LookRotation(Vector3.forward, renderer.transform.forward);
            Mesh bakedMesh = new Mesh();
			renderer.BakeMesh(bakedMesh);

            verticesList.AddRange(bakedMesh.vertices);
            uvList.AddRange(bakedMesh.uv);
            normalsList.AddRange(bakedMesh.normals);
            tangentsList.AddRange(bakedMesh.tangents);

			boneslist.AddRange(renderer.bones);

            for (int sub = 0; sub < renderer.sharedMesh.subMeshCount; sub++)
            {
				int[] triangles = renderer.sharedMesh.GetTriangles(sub);
				
				// Each index is shifted by the vertex count of the earlier renderers so it
				// addresses this renderer's vertices in the combined list. For example, with 500
				// earlier vertices, index 0 becomes 500.
				for (int subVertice = 0; subVertice < triangles.Length; subVertice++)
				{
					triangles[subVertice] += verticeOffset;
				}

                submeshTrianglesList.Add(triangles);
                // Adding one material per submesh keeps materials index-aligned with
                // submeshTrianglesList.
                materials.Add(renderer.sharedMaterials[sub]);           
            }

            totalSubmeshes += renderer.sharedMesh.subMeshCount;

            // The offset uses sharedMesh.vertexCount, which has to equal the baked vertex count
            // for the triangle indices to line up.
            verticeOffset += renderer.sharedMesh.vertexCount;
            totalRenderers++;

            // The source renderer's object is removed at once, inside this loop.
            DestroyImmediate(renderer.gameObject);

		}


        Debug.Log("Total sm: " + totalSubmeshes + " Renderer: " + totalRenderers);

        Mesh combinedMesh = new Mesh();
        combinedMesh.name = "Character Mesh";
        combinedMesh.vertices = verticesList.ToArray();
        combinedMesh.uv = uvList.ToArray();
        combinedMesh.normals = normalsList.ToArray();
        combinedMesh.tangents = tangentsList.ToArray();

        // Submesh i of the combined mesh gets submeshTrianglesList[i], which matches materials[i].
        combinedMesh.subMeshCount = submeshTrianglesList.Count;
        int submesh = 0;
        foreach (var triangles in submeshTrianglesList)
        {
            combinedMesh.SetTriangles(triangles, submesh);
            submesh++;
        }

        SkinnedMeshRenderer meshComponent = gameObject.AddComponent<SkinnedMeshRenderer>();

        meshComponent.sharedMesh = combinedMesh;
        meshComponent.sharedMaterials = materials.ToArray();
        meshComponent.bones = boneslist.ToArray();

        List<Matrix4x4> bindPoses = new List<Matrix4x4>();
        for (int boneIndex = 0; boneIndex < boneslist.Count; boneIndex++)
        {
            // Each bind pose maps this object's space into the bone's local space in the current
            // pose, so the mesh shows unchanged in the pose it was baked in.
            bindPoses.Add(boneslist[boneIndex].worldToLocalMatrix * transform.localToWorldMatrix);
        }

        meshComponent.sharedMesh.bindposes = bindPoses.ToArray();
        // Weights were added per renderer in vertex order, so they line up one to one with the
        // combined vertices.
        meshComponent.sharedMesh.boneWeights = weights.ToArray();
        meshComponent.sharedMesh.Optimize();
        meshComponent.sharedMesh.RecalculateBounds();
        Debug.Log("Total vertices: " + meshComponent.sharedMesh.vertexCount + " Bone weights: " + weights.Count);

        transform.position = position;
	}
}
