/// <summary>
/// Four states numbered in the order Closed, Opening, Opened, Closing. A zero-initialized field
/// reads as Closed.
/// </summary>
public enum GUIHierarchyHintAnimationState
{
    Closed = 0,
    Opening = 1,
    Opened = 2,
    Closing = 3,
}
