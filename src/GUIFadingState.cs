/// <summary>
/// None is 0: kPlayer reads (int)fadingState == 0 as "no fade running". NONE is the same value under
/// the spelling TemplateEventWindow uses.
/// </summary>
public enum GUIFadingState
{
    None = 0,
    FadingIn = 1,
    FadingOut = 2,
    NONE = None,
}
