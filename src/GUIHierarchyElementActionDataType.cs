/// <summary>
/// What a queued action of a GUIHierarchyElement does: call a function by name, show or hide with a
/// clip, or move the element's position anchor. A zero-initialized field reads as Function.
/// </summary>
public enum GUIHierarchyElementActionDataType
{
    Function = 0,
    Show = 1,
    Hide = 2,
    SetAnchorPosition = 3,
    SetPositionByAnchor = 4,
}
