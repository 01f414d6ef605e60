/// <summary>
/// 3D text shader choices; Normal is 0 and the default.
/// </summary>
public enum Text3DShaderType
{
    Normal,
    Shadowed,
    NormalAlwaysOnTop
}
