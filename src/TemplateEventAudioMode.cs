/// <summary>
/// Audio commands: Play is 0, Stop 1, Reset 2.
/// </summary>
public enum TemplateEventAudioMode
{
    Play,
    Stop,
    Reset
}
