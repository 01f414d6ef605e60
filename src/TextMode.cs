/// <summary>
/// Default and Visible alias Common, all 0; ExtraVisible is 1, ExtraHidden 2 and Game 3.
/// </summary>
public enum TextMode
{
    Common,
    ExtraVisible,
    ExtraHidden,
    Game,
    Default = Common,
    Visible = Common
}
