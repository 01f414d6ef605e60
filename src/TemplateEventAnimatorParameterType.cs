/// <summary>
/// Animator parameter kinds, numbered 0 (Float) through 3 (Trigger).
/// </summary>
public enum TemplateEventAnimatorParameterType
{
    Float,
    Int,
    Bool,
    Trigger
}
