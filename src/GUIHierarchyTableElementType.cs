/// <summary>
/// Table, row or cell level of an element; the default, 0, is Table.
/// </summary>
public enum GUIHierarchyTableElementType
{
    Table = 0,
    Row = 1,
    Cell = 2,
}
