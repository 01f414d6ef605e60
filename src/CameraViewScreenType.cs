/// <summary>
/// Three values 0 to 2; a field never set holds Close.
/// </summary>
public enum CameraViewScreenType
{
    Close = 0,
    Current = 1,
    Maximum = 2,
}
