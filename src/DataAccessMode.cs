/// <summary>
/// Three data access modes; Internal is 0, the default of an unset field.
/// </summary>
public enum DataAccessMode
{
    Internal = 0,
    External = 1,
    NoData = 2,
}
