/// <summary>
/// Three ways to choose a texture layer; FirstSeenLayer is 0, the default.
/// </summary>
public enum CornerCameraTextureLayerUsage
{
    FirstSeenLayer = 0,
    SpecificLayer = 1,
    OriginalCameraFirstLayer = 2,
}
