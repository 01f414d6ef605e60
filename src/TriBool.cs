/// <summary>
/// Three-valued flag with None 0, True 1 and False 2, so int casts don't match bool conventions.
/// </summary>
public enum TriBool
{
    None,
    True,
    False
}
