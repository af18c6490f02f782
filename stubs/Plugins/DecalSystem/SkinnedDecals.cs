// Stand-in for the Edelweiss Decal System (skinned decals part) that BodyGoreHit uses to put blood
// splats on a character's skinned mesh. Nothing is drawn, so no mesh is cut and no decal is built.
// ProjectorRotationUtility computes its rotation for real.
using UnityEngine;

namespace Edelweiss.DecalSystem {
    /// <summary>The decals object of a prefab: its texture atlas regions and the built decals.</summary>
    public class DS_SkinnedDecals : MonoBehaviour {
        /// <summary>UV regions of the decal texture; a projector picks one by index.</summary>
        public Rect[] CurrentUvRectangles = { new Rect(0f, 0f, 1f, 1f) };

        /// <summary>Rebuilds the decals from the mesh's current projectors.</summary>
        public void UpdateDecalsMeshes(SkinnedDecalsMesh decalsMesh) { }
    }

    /// <summary>One decal: where it is, how it is turned and sized, and its UV regions.</summary>
    public class SkinnedDecalProjector {
        public SkinnedDecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uv1RectangleIndex, int uv2RectangleIndex) { }
    }

    /// <summary>The projectors of one DS_SkinnedDecals and the skinned meshes they project on.</summary>
    public class SkinnedDecalsMesh {
        public SkinnedDecalsMesh(DS_SkinnedDecals decals) { }

        public void AddProjector(SkinnedDecalProjector projector) { }
        public void RemoveProjector(SkinnedDecalProjector projector) { }

        /// <summary>Adds a skinned mesh, posed by its bones, for the active projector to cover.</summary>
        public void Add(Mesh mesh, Transform[] bones, SkinQuality quality, Matrix4x4 worldToLocal, Matrix4x4 localToWorld) { }

        /// <summary>Lifts the active projector's triangles off the surface by its MeshOffset.</summary>
        public void OffsetActiveProjectorVertices() { }
    }

    /// <summary>Cuts the added mesh triangles down to each projector's box.</summary>
    public class SkinnedDecalsMeshCutter {
        public void CutDecalsPlanes(SkinnedDecalsMesh decalsMesh) { }
    }

    /// <summary>The decals mesh of static (not skinned) geometry; the scripts only declare one.</summary>
    public class DecalsMesh { }

    public static class ProjectorRotationUtility {
        /// <summary>
        /// The rotation of a projector that projects along projectionDirection: its local down axis
        /// (-Y) points that way and its local forward axis (Z) is upDirection made perpendicular to
        /// it. Turning it about its local Y axis afterwards spins the decal in place.
        /// </summary>
        public static Quaternion ProjectorRotation(Vector3 projectionDirection, Vector3 upDirection) {
            Vector3 down = projectionDirection.normalized;
            Vector3 forward = upDirection - Vector3.Dot(upDirection, down) * down;
            if (forward.sqrMagnitude < 1e-8f) forward = Vector3.Cross(down, Vector3.right);
            if (forward.sqrMagnitude < 1e-8f) forward = Vector3.Cross(down, Vector3.forward);
            return Quaternion.LookRotation(forward.normalized, -down);
        }
    }
}
