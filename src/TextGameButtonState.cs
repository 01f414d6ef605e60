/// <summary>
/// Text game button states: None (0), Selected (1), Wrong (2).
/// </summary>
public enum TextGameButtonState
{
    None,
    Selected,
    Wrong
}
