/// <summary>
/// Two selection states: None at 0, the default, and Progress at 1.
/// </summary>
public enum DragAndDropClickSelectionState
{
    None = 0,
    Progress = 1,
}
