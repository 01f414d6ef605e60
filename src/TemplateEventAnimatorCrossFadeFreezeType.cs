/// <summary>
/// Cross-fade freeze criteria; Time is 0 and the default, and None is last (3).
/// </summary>
public enum TemplateEventAnimatorCrossFadeFreezeType
{
    Time, 
    Progress,
    Any,
    None
}
