/// <summary>
/// Three axes with lower-case names, numbered 0 to 2 in x, y, z order.
/// </summary>
public enum DummyAxis
{
    x = 0,
    y = 1,
    z = 2,
}
