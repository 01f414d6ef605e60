/// <summary>
/// Three collecting criteria: Prefixes at 0, the default, then Tags and Layers.
/// </summary>
public enum FacingCollectBy
{
    Prefixes = 0,
    Tags = 1,
    Layers = 2,
}
