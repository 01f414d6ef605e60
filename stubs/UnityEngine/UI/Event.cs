// Stand-in for the game engine's IMGUI input event (Event, EventType): plain settable state. Whoever drives
// OnGUI (the host or a test) sets Event.current; the IMGUI controls in GUI.cs answer from it.
namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

    public class Event
    {
        public static Event current { get; set; }
        public Event() { }
        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }   // the typed character of a KeyDown (GUI.TextField reads it)
        public bool control { get; set; }
        public void Use() { type = EventType.Used; }
        public override string ToString() => $"Event:{type} {mousePosition}";
    }
}
