// TEMPORARY: replaced by the GUI/Input stand-in files.
namespace UnityEngine {
    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout }
    public static class GUIRecorder { internal static void BeginFrame() {} internal static void BeginPass(EventType t) {} internal static void EndFrame() {} }
    public static class Input { internal static void BeginFrame() {} internal static void EndFrame() {} internal static void ResetAll() {} }
}
