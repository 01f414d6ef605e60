/// <summary>
/// Sort order by size; Ascending is the 0 default.
/// </summary>
public enum SortBySize
{
    Ascending,
    Descending
}
