/// <summary>
/// Two values; Landscape is 0, so an unset field holds Landscape.
/// </summary>
public enum CameraViewStructType
{
    Landscape = 0,
    Portrait = 1,
}
