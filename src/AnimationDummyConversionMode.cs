/// <summary>
/// Two conversion modes, Default as 0 and RendererToAlpha as 1.
/// </summary>
public enum AnimationDummyConversionMode
{
    Default = 0,
    RendererToAlpha = 1,
}
