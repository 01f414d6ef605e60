/// <summary>
/// Parts of a submenu item; None (0) stands for no region.
/// </summary>
public enum SubmenuItemRegion
{
    None,   
    Icon,
    Label,
    IconLeft,
    IconRight
}
