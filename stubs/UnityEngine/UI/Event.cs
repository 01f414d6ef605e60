// Stand-in for the game engine's IMGUI input event (Event, EventType): plain settable state. The frame loop sets
// Event.current for each OnGUI call, from the frame's Input (see EngineLoop); a test may set it and call OnGUI itself.
// Its mousePosition is set in screen GUI coordinates (y from the top); read inside a GUI group,
// area, scroll view or window, or under a GUI.matrix, the current event's mousePosition is local to them, as in the
// engine. The IMGUI controls in GUI.cs answer from it.
namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

    public class Event
    {
        public static Event current { get; set; }
        public Event() { }
        public EventType type { get; set; }
        Vector2 m_MousePosition;   // on the screen (GUI coordinates, y down)
        // the current event's position is local to the GUI groups and matrix being run, as in the engine (see GUI.cs)
        public Vector2 mousePosition
        {
            get => this == current ? GUI.ToLocal(m_MousePosition) : m_MousePosition;
            set => m_MousePosition = this == current ? GUI.ToScreen(value) : value;
        }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }   // the typed character of a KeyDown (GUI.TextField reads it)
        public bool control { get; set; }
        public void Use() { type = EventType.Used; }
        public override string ToString() => $"Event:{type} {mousePosition}";
    }
}
