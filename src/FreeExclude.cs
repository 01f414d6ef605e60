/// <summary>
/// Nine exclusion kinds numbered 0 to 8; Screen is the default value.
/// </summary>
public enum FreeExclude
{
    Screen = 0,
    GUI = 1,
    Text2D = 2,
    Text3D = 3,
    Joystick = 4,
    GUIElement = 5,
    ContrastBar = 6,
    ZoomBar = 7,
    MenuButton = 8,
}
