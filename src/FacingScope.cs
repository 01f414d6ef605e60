/// <summary>
/// Two scopes: Self at 0, the default value, and Scene at 1.
/// </summary>
public enum FacingScope
{
    Self = 0,
    Scene = 1,
}
