/// <summary>
/// Ortho is 0, the value of an unset field; two values name transitions.
/// </summary>
public enum OrthoSwitchState
{
    Ortho = 0,
    Perspective = 1,
    OrthoToPerspective = 2,
    PerspectiveToOrtho = 3,
}
