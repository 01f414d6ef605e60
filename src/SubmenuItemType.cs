/// <summary>
/// Submenu item layouts; None is 0, Common 1, DoubleSizedIcon 3.
/// </summary>
public enum SubmenuItemType
{
    None,
    Common,
    DoubleIcon,
    DoubleSizedIcon
}
