/// <summary>
/// Two flying methods: Simple at 0, the default, and LookAtTarget at 1.
/// </summary>
public enum FlyingMethod
{
    Simple = 0,
    LookAtTarget = 1,
}
