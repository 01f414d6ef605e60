/// <summary>
/// Three modes: Move, Look and Mixed. A zero-initialized field reads as Move.
/// </summary>
public enum GUIHierarchyJoystickMode
{
    Move = 0,
    Look = 1,
    Mixed = 2,
}
