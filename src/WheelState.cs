/// <summary>
/// Wheel states; Zero is 0, and FelCsavaroz is 4.
/// </summary>
public enum WheelState
{
    Zero,
    LeCsavaroz,
    LeVesz,
    FelTesz,
    FelCsavaroz
}
