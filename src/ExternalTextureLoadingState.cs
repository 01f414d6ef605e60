/// <summary>
/// Holds only None, at 0, the value an unset field of this type reads.
/// </summary>
public enum ExternalTextureLoadingState
{
    None = 0,
}
