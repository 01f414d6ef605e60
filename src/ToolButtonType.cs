/// <summary>
/// Tool button kinds: None (0), Button (1) or Slider (2).
/// </summary>
public enum ToolButtonType
{
    None,
    Button,
    Slider
}
