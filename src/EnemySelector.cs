/*
 * Sorts this object's child transforms into clothing and body slots by name, shows one chosen
 * piece per slot, and tints skin-shaded materials. CheckClothes fills a name list and a Transform
 * list per slot, each starting with a "None" entry. Apply reads those lists through the stored
 * indices, so CheckClothes has to run first; Start calls them in that order, and with
 * ExecuteInEditMode that also happens in the editor. Combine separately merges the child skinned
 * meshes into one mesh with a packed texture atlas.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class EnemySelector : MonoBehaviour {
	public Shader SkinShader;

	public string myName = "Jack";
	public Color skinColor = new Color(1f, 1f, 1f, 1f);
	
	/// <summary>
	/// Each slot's name list and Transform list are filled in step, so index n names and locates
	/// the same piece; the int field is the chosen index into both.
	/// </summary>
	[HideInInspector]public List<string> hairs = new List<string>();
	[HideInInspector]public int iHair;
	/// <summary>
	/// Placed at index 0 of every Transform list as the "None" choice; Apply's null checks skip it
	/// when it is unassigned.
	/// </summary>
	public Transform NullTrans;
	[HideInInspector]public List<Transform> hairTrans = new List<Transform>();
	
	[HideInInspector]public List<string> heads = new List<string>();
	[HideInInspector]public int iHead;
	[HideInInspector]public List<Transform> headTrans = new List<Transform>();
	
	[HideInInspector]public List<string> jackets = new List<string>();
	[HideInInspector]public int iJacket;
	[HideInInspector]public List<Transform> jacketTrans = new List<Transform>();
	
	[HideInInspector]public List<string> shirts = new List<string>();
	[HideInInspector]public int iShirt;
	[HideInInspector]public List<Transform> shirtTrans = new List<Transform>();
	
	[HideInInspector]public List<string> bodys = new List<string>();
	[HideInInspector]public int iBody;
	[HideInInspector]public List<Transform> bodyTrans = new List<Transform>();
	
	[HideInInspector]public List<string> pants = new List<string>();
	[HideInInspector]public int iPants;
	[HideInInspector]public List<Transform> pantsTrans = new List<Transform>();
	
	[HideInInspector]public List<string> shoes = new List<string>();
	[HideInInspector]public int iShoes;
	[HideInInspector]public List<Transform> shoesTrans = new List<Transform>();
		
	void Start(){
		CheckClothes();
		Apply();
	}
	
	void Update () {

	}
	/// <summary>
	/// For hair, head, jacket, shirt, pants and shoes in turn, hides every renderer in the slot's
	/// list and then shows the one at the chosen index. Example: iHead 2 with headTrans [None, a,
	/// b] leaves only b visible.
	/// </summary>
	public void Apply(){
		foreach(Transform t in hairTrans){
			if(t != null)
				t.renderer.enabled = false;
		}
		
		// A selection left over from a child list that has since shrunk shows nothing in that slot.
		if(iHair < hairTrans.Count && hairTrans[iHair] != null)
			hairTrans[iHair].renderer.enabled = true;	
		
		foreach(Transform t in headTrans){
			if(t != null)
				t.renderer.enabled = false;
		}
		
		if(iHead < headTrans.Count && headTrans[iHead] != null)
			headTrans[iHead].renderer.enabled = true;
		
		foreach(Transform t in jacketTrans){
			if(t != null)
				t.renderer.enabled = false;
		}

		if(iJacket < jacketTrans.Count && jacketTrans[iJacket] != null)
			jacketTrans[iJacket].renderer.enabled = true;
		
		foreach(Transform t in shirtTrans){
			if(t != null)
				t.renderer.enabled = false;
		}

		if(iShirt < shirtTrans.Count && shirtTrans[iShirt] != null)
			shirtTrans[iShirt].renderer.enabled = true;
		
		foreach(Transform t in pantsTrans){
			if(t != null)
				t.renderer.enabled = false;
		}

		if(iPants < pantsTrans.Count && pantsTrans[iPants] != null)
			pantsTrans[iPants].renderer.enabled = true;
		
		foreach(Transform t in shoesTrans){
			if(t != null)
				t.renderer.enabled = false;
		}

		if(iShoes < shoesTrans.Count && shoesTrans[iShoes] != null)
			shoesTrans[iShoes].renderer.enabled = true;
		
		SetShaderRecursive(GetComponentsInChildren<Transform>());
	}
	
	/// <summary>
	/// The chosen indices are kept while the lists are rebuilt, so after the children change an
	/// index may point at a different piece or past the end.
	/// </summary>
	public void CheckClothes(){
		Transform[] trans = transform.GetComponentsInChildren<Transform>();
		
		hairs.Clear();
		hairTrans.Clear();
		heads.Clear();
		headTrans.Clear();
		jackets.Clear();
		jacketTrans.Clear();
		shirts.Clear();
		shirtTrans.Clear();
		bodys.Clear();
		bodyTrans.Clear();
		pants.Clear();
		pantsTrans.Clear();
		shoes.Clear();
		shoesTrans.Clear();

		
		//This is so the editor lists are never blank
		hairs.Add("None");
		hairTrans.Add(NullTrans);		
		heads.Add("None");
		headTrans.Add(NullTrans);		
		jackets.Add("None");
		jacketTrans.Add(NullTrans);		
		shirts.Add("None");
		shirtTrans.Add(NullTrans);		
		bodys.Add("None");
		bodyTrans.Add(NullTrans);		
		pants.Add("None");
		pantsTrans.Add(NullTrans);
		shoes.Add("None");
		shoesTrans.Add(NullTrans);
		
		// Only the first matching keyword counts, in the order hair, head, jacket, shirt, body,
		// pants, shoes, and the match is case-sensitive; a child named "head_hair" lands in hair.
		// The search includes this object itself, and names matching no keyword are ignored.
		foreach(Transform t in trans){
			if(t.name.Contains("hair")){
				hairTrans.Add(t);
				hairs.Add(t.name);
			}else if(t.name.Contains("head")){
				headTrans.Add(t);
				heads.Add(t.name);
			}else if(t.name.Contains("jacket")){
				jacketTrans.Add(t);
				jackets.Add(t.name);
			}else if(t.name.Contains("shirt")){
				shirtTrans.Add(t);
				shirts.Add(t.name);
			}else if(t.name.Contains("body")){
				bodyTrans.Add(t);
				bodys.Add(t.name);
			}else if(t.name.Contains("pants")){
				pantsTrans.Add(t);
				pants.Add(t.name);
			}else if(t.name.Contains("shoes")){
				shoesTrans.Add(t);
				shoes.Add(t.name);
			}
		}
	}
	
	
	/// <summary>
	/// Concatenates the bones and weights of every child SkinnedMeshRenderer, combines their meshes
	/// in this object's local space, packs their main textures into one atlas that the UVs are
	/// rescaled into, and destroys each source GameObject after its data is taken.
	/// </summary>
	public void Combine(){
		SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		var bones = new List<Transform>();
		var boneWeights = new List<BoneWeight>();
		var combine = new List<CombineInstance>();
		var textures = new List<Texture2D>();

		// verts[i] holds renderer i's vertex count; the UV loop uses these counts to find which
		// atlas rect each combined vertex belongs to.
		int combinedVerts = 0;
		foreach (var renderer in renderers)
		{
			combinedVerts += renderer.sharedMesh.subMeshCount;
		}
		int[] verts = new int[combinedVerts];
		
		var boneOffset = 0;
		
		for (var i = 0; i < renderers.Length; i++)
		{
			var renderer = renderers[i];
			var boneWeightsOriginalCopy = renderers[i].sharedMesh.boneWeights;
			foreach(BoneWeight bw in boneWeightsOriginalCopy){
				BoneWeight b = bw;
				// Bone indices refer to each renderer's own bones array, so they are shifted by
				// the bones already appended; after a first renderer with 20 bones, index 3 of the
				// second becomes 23.
				b.boneIndex0 += boneOffset;
				b.boneIndex1 += boneOffset;
				b.boneIndex2 += boneOffset;
				b.boneIndex3 += boneOffset;
				
				boneWeights.Add(b);
			}
			
			boneOffset += renderer.bones.Length;
			
			var tempBones = renderer.bones;
			foreach(var bone in tempBones)
				bones.Add(bone);
			
			// A renderer without a main texture adds a plain placeholder, so every renderer keeps
			// its own packer rect.
			if(((Renderer)renderer).material.mainTexture != null)
				textures.Add(renderers[i].renderer.material.mainTexture as Texture2D);
			else
				textures.Add(Texture2D.whiteTexture);
			var ci = new CombineInstance();
			ci.mesh = renderer.sharedMesh;
			verts[i] = ci.mesh.vertexCount;
			// Maps the source mesh from its own space into this object's local space.
			ci.transform = transform.worldToLocalMatrix * renderer.transform.localToWorldMatrix;
			combine.Add(ci);
			
			Object.DestroyImmediate(renderer.gameObject);
		}
		
		var bindPoseList      = new List<Matrix4x4>();
		for (var i = 0; i < bones.Count; i++)
		{
			// Bind poses come from the bones' current placement relative to this object, so the
			// pose at combine time becomes the rest pose.
			bindPoseList.Add(bones[i].worldToLocalMatrix * transform.localToWorldMatrix);
		}
		
		// Build the mesh using the combine instances
		var meshRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
		meshRenderer.sharedMesh = new Mesh();
		// Merging submeshes leaves one submesh for the single atlas material set below.
		meshRenderer.sharedMesh.CombineMeshes(combine.ToArray(), true, true);
		
		// PackTextures resizes this texture to fit the atlas; padding 0 lets rects touch.
		var texture = new Texture2D(128, 128);
		// Rects come back in the order of the texture array, one per renderer.
		Rect[] packer = texture.PackTextures(textures.ToArray(),0);
		Vector2[] oldUV = meshRenderer.sharedMesh.uv;
		Vector2[] uv = new Vector2[oldUV.Length];
		
		var texIndex = 0;
		var offset = 0;
		for (var i = 0; i < uv.Length; i++)
		{
			// Moves to the next rect after the current mesh's vertices; the switch happens before
			// the boundary vertex is written.
			if (i >= (verts[texIndex] + offset))
			{
				offset += verts[texIndex];
				texIndex++;
			}
			// Lerp squeezes a 0 to 1 UV into the rect, so u 0.5 in a rect from 0.5 to 1 becomes
			// 0.75; Mathf.Lerp clamps, so UVs outside 0 to 1 stop at the rect edge. With verts
			// [100, 50], vertices 0 to 99 use rect 0 and 100 to 149 rect 1.
			uv[i].x = Mathf.Lerp(packer[texIndex].xMin, packer[texIndex].xMax, oldUV[i].x);
			uv[i].y = Mathf.Lerp(packer[texIndex].yMin, packer[texIndex].yMax, oldUV[i].y);			
		}
		
		var material = new Material(Shader.Find("Diffuse"));
		material.mainTexture = texture;
		
		meshRenderer.sharedMesh.uv = uv;
		meshRenderer.sharedMaterial = material;
		meshRenderer.bones = bones.ToArray();
		meshRenderer.sharedMesh.boneWeights = boneWeights.ToArray();
		meshRenderer.sharedMesh.bindposes = bindPoseList.ToArray();
		meshRenderer.sharedMesh.RecalculateBounds();
	}
	
	/// <summary>
	/// Sets _Color to skinColor on the shared material of each given transform except this one
	/// whose shader name contains "Skin"; every object sharing that material changes too.
	/// </summary>
	void SetShaderRecursive(Transform[] children){
		foreach(Transform t in children){
			if(t != transform){
				if(t.renderer){
					if(t.renderer.sharedMaterial.shader.name.Contains("Skin"))
						t.renderer.sharedMaterial.SetColor("_Color", skinColor);
				}
			}
		}
	}
}
