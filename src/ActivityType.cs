/// <summary>
/// Four activity kinds, Button, Animation, Quiz and Draw, numbered 0 to 3.
/// </summary>
public enum ActivityType
{
    Button = 0,
    Animation = 1,
    Quiz = 2,
    Draw = 3,
}
