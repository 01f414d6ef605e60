/// <summary>
/// Two connection kinds, mobile at 0 and wifi at 1; mobile is the zero default.
/// </summary>
public enum InternetType
{
    mobile = 0,
    wifi = 1,
}
