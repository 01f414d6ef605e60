/// <summary>
/// Window image fading state: None (0) or Fading (1).
/// </summary>
public enum WindowImagesFadingState
{
    None,
    Fading
}
