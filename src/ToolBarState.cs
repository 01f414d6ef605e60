/// <summary>
/// Toolbar states; None is 0, then Opening, Opened, Closing, Closed and Changing.
/// </summary>
public enum ToolBarState
{
    None,
    Opening,
    Opened,
    Closing,
    Closed,
    Changing
}
