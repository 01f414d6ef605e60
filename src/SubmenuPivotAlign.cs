/// <summary>
/// Submenu pivot side; Right is 0 and the default, Left is 1.
/// </summary>
public enum SubmenuPivotAlign
{
    Right,
    Left
}
