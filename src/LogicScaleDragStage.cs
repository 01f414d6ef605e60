/// <summary>
/// Four drag stages with None at 0, then Deselect, Select and Drag.
/// </summary>
public enum LogicScaleDragStage
{
    None = 0,
    Deselect = 1,
    Select = 2,
    Drag = 3,
}
