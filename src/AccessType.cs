/// <summary>
/// Four access levels, from gift to forbidden, numbered 0 to 3.
/// </summary>
public enum AccessType
{
    gift = 0,
    limited = 1,
    premium = 2,
    forbidden = 3,
}
