/// <summary>
/// Denied is 1: filterState is never assigned, so a zero-initialized field must not read as Denied, or
/// no project would be available.
/// </summary>
public enum RenderPlayerMenuProjectDataFilterState
{
    Denied = 1,
}
