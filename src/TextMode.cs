public enum TextMode
{
    Common,
    ExtraVisible,
    ExtraHidden,
    Game
}
