// Stand-in for Mesh, BoneWeight and CombineInstance: plain vertex, normal, uv, tangent, bone weight and submesh triangle arrays, with real bounds and CombineMeshes; also the box and quad meshes that CreatePrimitive gives.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public struct BoneWeight {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
    }

    public struct CombineInstance {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public sealed class Mesh : Object {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Vector4[] tans = new Vector4[0];
        BoneWeight[] weights = new BoneWeight[0];
        Matrix4x4[] poses = new Matrix4x4[0];
        List<int[]> subs = new List<int[]> { new int[0] };
        public Bounds bounds;

        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
        public Vector4[] tangents { get { return (Vector4[])tans.Clone(); } set { tans = (Vector4[])value.Clone(); } }
        public BoneWeight[] boneWeights { get { return (BoneWeight[])weights.Clone(); } set { weights = (BoneWeight[])value.Clone(); } }
        public Matrix4x4[] bindposes { get { return (Matrix4x4[])poses.Clone(); } set { poses = (Matrix4x4[])value.Clone(); } }
        public int vertexCount { get { return verts.Length; } }

        public int subMeshCount {
            get { return subs.Count; }
            set {
                while (subs.Count > Math.Max(1, value)) subs.RemoveAt(subs.Count - 1);
                while (subs.Count < value) subs.Add(new int[0]);
            }
        }
        public int[] GetTriangles(int submesh) { return (int[])subs[submesh].Clone(); }
        public void SetTriangles(int[] triangles, int submesh) {
            if (submesh < 0 || submesh >= subs.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
            subs[submesh] = (int[])triangles.Clone();
            RecalculateBounds();
        }

        /// <summary>
        /// Does nothing here; Unity reorders triangles and vertices for the vertex cache.
        /// </summary>
        public void Optimize() { }

        public void RecalculateBounds() {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }

        internal void CopyFrom(Mesh source) {
            if (source == null) source = new Mesh();
            verts = source.vertices; norms = source.normals; uvs = source.uv; tans = source.tangents;
            weights = source.boneWeights; poses = source.bindposes;
            subs = source.subs.Select(s => (int[])s.Clone()).ToList();
            bounds = source.bounds;
        }

        // Appends every instance's vertices (moved by its matrix when useMatrices) and its chosen
        // submesh's triangles, as one submesh or one submesh per instance.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<Vector4>();
            var w = new List<BoneWeight>(); var tris = new List<int[]>();
            foreach (CombineInstance ci in combine) {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int count = m.verts.Length, baseIndex = v.Count;
                Matrix4x4 mat = ci.transform;
                for (int i = 0; i < count; i++) {
                    v.Add(useMatrices ? mat.MultiplyPoint3x4(m.verts[i]) : m.verts[i]);
                    Vector3 nn = i < m.norms.Length ? m.norms[i] : Vector3.zero;
                    n.Add(useMatrices ? mat.MultiplyVector(nn).normalized : nn);
                    u.Add(i < m.uvs.Length ? m.uvs[i] : Vector2.zero);
                    Vector4 tt = i < m.tans.Length ? m.tans[i] : Vector4.zero;
                    if (useMatrices) { Vector3 d = mat.MultiplyVector(new Vector3(tt.x, tt.y, tt.z)).normalized; tt = new Vector4(d.x, d.y, d.z, tt.w); }
                    t.Add(tt);
                    w.Add(i < m.weights.Length ? m.weights[i] : new BoneWeight());
                }
                int sub = Mathf.Clamp(ci.subMeshIndex, 0, m.subs.Count - 1);
                tris.Add(m.subs[sub].Select(x => x + baseIndex).ToArray());
            }
            verts = v.ToArray(); norms = n.ToArray(); uvs = u.ToArray(); tans = t.ToArray(); weights = w.ToArray();
            poses = new Matrix4x4[0];
            subs = mergeSubMeshes || tris.Count == 0 ? new List<int[]> { tris.SelectMany(x => x).ToArray() } : tris;
            RecalculateBounds();
        }

        // The placeholder shapes of GameObject.CreatePrimitive, sized as Unity's: a quad or a plane
        // (two triangles facing -z or up), else a box around the shape.
        internal static Mesh Primitive(PrimitiveType type) {
            Mesh m = new Mesh { name = type.ToString() };
            if (type == PrimitiveType.Quad || type == PrimitiveType.Plane) {
                bool quad = type == PrimitiveType.Quad;
                float s = quad ? 0.5f : 5f;
                m.verts = quad
                    ? new[] { new Vector3(-s, -s, 0f), new Vector3(s, -s, 0f), new Vector3(-s, s, 0f), new Vector3(s, s, 0f) }
                    : new[] { new Vector3(-s, 0f, -s), new Vector3(s, 0f, -s), new Vector3(-s, 0f, s), new Vector3(s, 0f, s) };
                Vector3 normal = quad ? -Vector3.forward : Vector3.up;
                m.norms = new[] { normal, normal, normal, normal };
                m.uvs = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
                m.subs = new List<int[]> { quad ? new[] { 0, 3, 1, 3, 0, 2 } : new[] { 0, 2, 3, 0, 3, 1 } };
            } else {
                Vector3 h = type == PrimitiveType.Cube || type == PrimitiveType.Sphere ? new Vector3(0.5f, 0.5f, 0.5f) : new Vector3(0.5f, 1f, 0.5f);
                var corners = new List<Vector3>();
                for (int i = 0; i < 8; i++) corners.Add(new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                m.verts = corners.ToArray();
                m.norms = corners.Select(c => c.normalized).ToArray();
                m.uvs = new Vector2[8];
                m.subs = new List<int[]> { new[] { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5 } };
            }
            m.RecalculateBounds();
            return m;
        }
    }
}
