/// <summary>
/// Four action kinds, In, Out, Toggle and None, numbered 0 to 3.
/// </summary>
public enum ActionType
{
    In = 0,
    Out = 1,
    Toggle = 2,
    None = 3,
}
