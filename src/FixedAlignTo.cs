/// <summary>
/// VirtualScreen is 0, the default that kText2D and its settings give, so a zero-initialized field
/// reads the same.
/// </summary>
public enum FixedAlignTo
{
    VirtualScreen = 0,
    Screen = 1,
    PhysicalScreen = 2,
}
