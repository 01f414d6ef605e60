/// <summary>
/// General is 0, the value of an unset field; three narrower types follow.
/// </summary>
public enum RenderPlayerMenuSearchType
{
    General = 0,
    Title = 1,
    Keyword = 2,
    Category = 3,
}
