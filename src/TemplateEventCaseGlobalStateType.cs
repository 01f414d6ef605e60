/// <summary>
/// Global state kinds for a template event case; None is 0.
/// </summary>
public enum TemplateEventCaseGlobalStateType
{
    None,
    Texts,
    Panning,
    Rotating,
    TemplateManager,
    ProjectId,
    ButtonState,
    Language,
    Value
}
