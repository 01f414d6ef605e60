/// <summary>
/// Animation player moments: OnPlay (0), OnPause (1), OnEnd (2).
/// </summary>
public enum TemplateEventAnimationPlayerMode
{
    OnPlay,
    OnPause,
    OnEnd
}
