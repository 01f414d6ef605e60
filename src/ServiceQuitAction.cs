/// <summary>
/// Choices for how the service quits; QuitImmediatelly is the 0 default.
/// </summary>
public enum ServiceQuitAction
{
    QuitImmediatelly,
    QuitDialoge,
    QuitDialogeAndEvent, 
    ExternalApplicationQuitEvent
}
