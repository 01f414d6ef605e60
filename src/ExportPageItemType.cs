/// <summary>
/// Five export page item types numbered 0 to 4; None is the default value.
/// </summary>
public enum ExportPageItemType
{
    None = 0,
    Button = 1,
    Text = 2,
    Quiz = 3,
    Info = 4,
}
