/// <summary>
/// Color item kinds: Button (0) or Image (1).
/// </summary>
public enum WindowLogicColorItemType
{
    Button, Image
}
