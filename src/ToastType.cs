/// <summary>
/// Lowercase toast styles; rounded is 0 and the default.
/// </summary>
public enum ToastType
{
    rounded, 
    elipsis,
    normal,
    elnono
}
