/// <summary>
/// Auto start kinds; Single is 0 and the default.
/// </summary>
public enum TemplateEventManagerAutoStartType
{
    Single, 
    Progress,
    GazeTime
}
