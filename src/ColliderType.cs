/// <summary>
/// Two values; Box is 0, the value an unset field holds.
/// </summary>
public enum ColliderType
{
    Box = 0,
    Spherical = 1,
}
