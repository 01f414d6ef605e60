/// <summary>
/// Three highlight states; None is 0, so an unset field reads None.
/// </summary>
public enum DragAndDropClickHighlightState
{
    None = 0,
    Highlight = 1,
    Normal = 2,
}
