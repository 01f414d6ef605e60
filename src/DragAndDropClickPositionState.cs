/// <summary>
/// A part starts as None, away from its place (laid out on the tray), so None is Wrong: the logics put a
/// part in place only from Wrong, and set Wrong only from Correct.
/// </summary>
public enum DragAndDropClickPositionState
{
    Wrong = 0,
    Correct = 1,
    None = Wrong,
}
