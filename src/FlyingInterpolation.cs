/// <summary>
/// Two interpolation modes: Linear at 0, the default, and Spherical at 1.
/// </summary>
public enum FlyingInterpolation
{
    Linear = 0,
    Spherical = 1,
}
