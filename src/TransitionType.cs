/// <summary>
/// Transition kinds; None is 0, and TransformedFadingMatch is 5.
/// </summary>
public enum TransitionType
{
    None,
    Switch,
    Match,
    LayerMaskChange,
    FadingMatch,
    TransformedFadingMatch
}
