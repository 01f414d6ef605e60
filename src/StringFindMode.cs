/// <summary>
/// String match modes; All is 0 and so the default, not None.
/// </summary>
public enum StringFindMode
{
    All,
    None,
    Begin,
    End, 
    Both
}
