/// <summary>
/// Two loader object kinds; Flat, not Default, is the zero value.
/// </summary>
public enum LoaderObjectType
{
    Flat = 0,
    Default = 1,
}
