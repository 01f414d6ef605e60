/// <summary>
/// Lowercase toast orientation; portrait is 0 and the default.
/// </summary>
public enum ToastOrientation
{
    portrait, 
    landscape
}
