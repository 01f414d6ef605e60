/// <summary>
/// Lists horizontal alignment options; None is 0, so default-initialized values are None.
/// </summary>
public enum HorzAlign
{
    None,
    Left,
    Center,
    Right
}
