/// <summary>
/// Same members and numbers as NarrationPhaseManagerPhaseType, so Stretch is the zero default.
/// </summary>
public enum NarrationPhaseSegmentType
{
    Stretch = 0,
    Begin = 1,
    End = 2,
}
