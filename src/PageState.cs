/// <summary>
/// None is 0; the rest run opening, opened, closing, closed.
/// </summary>
public enum PageState
{
    None = 0,
    Opening = 1,
    Opened = 2,
    Closing = 3,
    Closed = 4,
}
