/// <summary>
/// Text size groups; None is 0, and SpecialDetailsFunctions is 8.
/// </summary>
public enum TextGroup
{
    None,
    H1,
    H2,
    Giant,
    Big,
    Normal,
    Small,
    ExtraSmall,
    SpecialDetailsFunctions
}
