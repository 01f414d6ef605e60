/// <summary>
/// The code names no member of this type; its only use is a declared field.
/// </summary>
public enum GameTypeShape
{
}
