// Stand-in for UnityEngine.Camera: kept settings, Camera.main, and real perspective/orthographic world-viewport-screen conversions (screen y up).
using System.Linq;

namespace UnityEngine {
    public class Camera : Behaviour {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        /// <summary>Viewport rect: x, y from the bottom-left, in 0..1 of the screen.</summary>
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;
        float? fixedAspect;

        /// <summary>Width over height of the pixel rect unless set.</summary>
        public float aspect {
            get { if (fixedAspect.HasValue) return fixedAspect.Value; Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; }
            set { fixedAspect = value; }
        }

        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main {
            get {
                foreach (GameObject go in Engine.SceneObjects()) {
                    if (go.isAsset || !go.activeInHierarchy || !go.CompareTag("MainCamera")) continue;
                    foreach (Component c in go.components) { Camera cam = c as Camera; if (cam != null && !cam.destroyed && cam.enabled) return cam; }
                }
                return null;
            }
        }
        /// <summary>Enabled cameras on active objects, by depth.</summary>
        public static Camera[] allCameras {
            get {
                return Engine.SceneObjects().Where(g => !g.isAsset && g.activeInHierarchy)
                    .SelectMany(g => g.components.OfType<Camera>()).Where(c => !c.destroyed && c.enabled).OrderBy(c => c.depth).ToArray();
            }
        }

        public void Render() { }

        // Half the view's height and width at one unit in front of the camera (perspective), or in
        // world units (orthographic).
        float HalfHeight { get { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        // ---- world <-> viewport ----
        /// <summary>x, y in 0..1 across the view (y up), z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position) {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hh = HalfHeight, hw = hh * aspect;
            float div = orthographic ? 1f : l.z;
            if (Mathf.Abs(div) < 1e-7f) div = div < 0f ? -1e-7f : 1e-7f;
            return new Vector3(0.5f + 0.5f * l.x / (div * hw), 0.5f + 0.5f * l.y / (div * hh), l.z);
        }
        /// <summary>z is the distance in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position) {
            float hh = HalfHeight, hw = hh * aspect;
            float m = orthographic ? 1f : position.z;
            Vector3 l = new Vector3((position.x - 0.5f) * 2f * hw * m, (position.y - 0.5f) * 2f * hh * m, position.z);
            return transform.position + transform.rotation * l;
        }
        public Ray ViewportPointToRay(Vector3 position) {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : near - transform.position;
            return new Ray(near, dir);
        }

        // ---- viewport <-> screen ----
        public Vector3 ViewportToScreenPoint(Vector3 position) {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position) {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        // ---- world <-> screen ----
        /// <summary>Pixels from the bottom-left of the screen; z the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        /// <summary>From the near plane through the screen point (pixels, y up).</summary>
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
