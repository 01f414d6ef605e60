/// <summary>
/// None is 0, the value of an unset field; three item regions follow.
/// </summary>
public enum PopupMenuItemRegion
{
    None = 0,
    Icon = 1,
    Label = 2,
    SubmenuIcon = 3,
}
