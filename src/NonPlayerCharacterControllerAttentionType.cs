/// <summary>
/// Three attention types numbered 0 to 2; the zero default is Full.
/// </summary>
public enum NonPlayerCharacterControllerAttentionType
{
    Full = 0,
    Partial = 1,
    Ignore = 2,
}
