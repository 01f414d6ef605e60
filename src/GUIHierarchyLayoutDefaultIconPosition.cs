/// <summary>
/// Three icon positions; None is 0, so an unset field means no position.
/// </summary>
public enum GUIHierarchyLayoutDefaultIconPosition
{
    None = 0,
    ToolBar = 1,
    ControlBar = 2,
}
