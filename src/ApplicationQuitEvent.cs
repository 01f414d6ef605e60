/// <summary>
/// Quit sources; ToolBarExitButton and QuitButton share value 0, so they compare equal.
/// </summary>
public enum ApplicationQuitEvent
{
    ToolBarExitButton = 0,
    QuitButton = 0,
    EscapeKeyCode = 1,
    QuitDialogWindowYes = 2,
}
