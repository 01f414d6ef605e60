/// <summary>
/// Linked event start conditions; OnAny is 0 and the default.
/// </summary>
public enum TemplateEventWindowLinkedEventStart
{
    OnAny,
    OnUserAction,
    OnActive
}
