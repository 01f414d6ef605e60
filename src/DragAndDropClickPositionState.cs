public enum DragAndDropClickPositionState
{
    None = 0,
    Correct = 1,
    Wrong = 2,
}
