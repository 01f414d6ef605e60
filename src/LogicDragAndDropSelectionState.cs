/// <summary>
/// None is 0: LogicDragAndDrop.selectionState has no initializer and is tested against None.
/// </summary>
public enum LogicDragAndDropSelectionState
{
    None = 0,
    Select = 1,
    Deselect = 2,
    Drag = 3,
    ButtonDown = 4,
}
