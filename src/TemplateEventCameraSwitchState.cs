/// <summary>
/// Phases of a camera switch, from None (0) through Ended (3).
/// </summary>
public enum TemplateEventCameraSwitchState
{
    None, 

    Switching, 

    Interrupted, 
    
    Ended
}
