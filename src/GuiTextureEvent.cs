/// <summary>
/// OnMouseUpAsButton is 0, so a handler's zero-initialized onEvent matches what GuiTexturePositioner
/// sends.
/// </summary>
public enum GuiTextureEvent
{
    OnMouseUpAsButton = 0,
    CLICKED = 1,
}
