/// <summary>
/// Four dialog styles with lower-case names; android is 0, the default value.
/// </summary>
public enum DialogStyle
{
    android = 0,
    elnono = 1,
    custom = 2,
    mozaik = 3,
}
