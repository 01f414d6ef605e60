/// <summary>
/// Logic actions; None is 0, and StartLogicByReference is 5.
/// </summary>
public enum TemplateEventLogicActionType
{
    None,
    StartQueue,
    ExitLogic,
    StartLogicByIndex,
    StartSpecificQueue,
    StartLogicByReference
}
