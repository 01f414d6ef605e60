/// <summary>
/// Two values; Children is 0, so an unset field holds Children.
/// </summary>
public enum ColliderPlace
{
    Children = 0,
    Renderers = 1,
}
