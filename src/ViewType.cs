/// <summary>
/// Lowercase view types; none is 0 and the default.
/// </summary>
public enum ViewType
{
    none,
    big,
    list,
    tablet
}
