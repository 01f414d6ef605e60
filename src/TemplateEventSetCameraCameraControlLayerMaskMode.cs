/// <summary>
/// How a layer mask is applied: Set (0), Add (1) or Subtract (2).
/// </summary>
public enum TemplateEventSetCameraCameraControlLayerMaskMode
{
    Set,
    Add,
    Subtract
}
