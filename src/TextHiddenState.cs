/// <summary>
/// Visible is 0, so an unset value is Visible, not Hidden.
/// </summary>
public enum TextHiddenState
{
    Visible,
    Hidden
}
