public enum TemplateEventWindowLinkedEventStart
{
    OnAny,
    OnUserAction
}
