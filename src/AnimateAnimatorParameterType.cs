/// <summary>
/// Animator parameter kinds Float, Int, Bool and Trigger, numbered 0 to 3.
/// </summary>
public enum AnimateAnimatorParameterType
{
    Float = 0,
    Int = 1,
    Bool = 2,
    Trigger = 3,
}
