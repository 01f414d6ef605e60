/// <summary>
/// Template event action kind: None (0) or Button (1).
/// </summary>
public enum TemplateEventActionType
{
    None,
    Button
}
