// Stand-in for UnityEngine.Event and EventType: the current GUI event, typed as the frame loop's pass (Layout, then Repaint).
namespace UnityEngine {
    public enum EventType {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
        DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14, DragExited = 15, ContextClick = 16
    }

    public sealed class Event {
        static Event current_ = new Event { type = EventType.Layout };
        public static Event current { get { return current_; } set { current_ = value ?? current_; } }

        public EventType type;
        public KeyCode keyCode;
        public Vector2 mousePosition, delta;
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }

        // Set up for a pass of the frame loop: the mouse in GUI coordinates (origin top left).
        internal static void BeginPass(EventType pass) {
            Vector3 m = Input.mousePosition;
            current_ = new Event {
                type = pass, mousePosition = new Vector2(m.x, Screen.height - m.y), delta = Input.MouseDelta, keyCode = Input.FirstKeyDown
            };
        }
        public override string ToString() { return "Event:" + type; }
    }
}
