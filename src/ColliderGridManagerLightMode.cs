/// <summary>
/// Two light modes; Directonal is 0, the default of unset fields.
/// </summary>
public enum ColliderGridManagerLightMode
{
    Directonal = 0,
    Point = 1,
}
