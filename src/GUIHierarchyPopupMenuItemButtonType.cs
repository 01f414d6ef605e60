/// <summary>
/// Five button kinds for a popup menu item; an unset field reads as Icon.
/// </summary>
public enum GUIHierarchyPopupMenuItemButtonType
{
    Icon = 0,
    IconLeft = 1,
    IconRight = 2,
    Label = 3,
    SubmenuIcon = 4,
}
