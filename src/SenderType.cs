/// <summary>
/// Kinds of sender; Value is the default 0, and Anything is last (5).
/// </summary>
public enum SenderType
{
    Value,
    ToolButton,
    PopupMenuItem,
    SubmenuItem,
    Setting,
    Anything
}
