/// <summary>
/// Ways to set animation time; Default is 0 and SetTo is last (7).
/// </summary>
public enum TemplateEventAnimationsSetTimeMode
{
    Default,
    SetToStart,
    SetToEnd,
    ClampToStart, 
    ClampToEnd, 
    ToClosestTimePosition,
    ToNextTimePosition,
    SetTo
}
