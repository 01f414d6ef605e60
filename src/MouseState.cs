/// <summary>
/// idle is 0: DragChild.mouseState has no initializer and a drag can begin only from idle.
/// </summary>
public enum MouseState
{
    idle = 0,
    busy = 1,
    drag = 2,
}
