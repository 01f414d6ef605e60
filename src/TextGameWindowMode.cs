public enum TextGameWindowMode
{
    Compact, 
    Full
}
