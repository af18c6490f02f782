// Stand-in for QualitySettings, RenderSettings, Gizmos and Graphics: settings keep what is set; gizmos and immediate drawing draw nothing.
namespace UnityEngine {
    public static class QualitySettings {
        // Unity's six default levels, Fastest (0) to Fantastic (5).
        static int level = 5;
        public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, 5); }
        public static int masterTextureLimit;
        public static float shadowDistance = 150f;
        public static int shadowCascades = 4;
    }

    public static class RenderSettings {
        public static bool fog;
    }

    public static class Gizmos {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public static class Graphics {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
    }
}
