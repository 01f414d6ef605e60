/// <summary>
/// Target kinds for visibility changes; GameObject is 0 and the default.
/// </summary>
public enum TemplateEventSetVisibilityType
{
    GameObject, 
    Renderer, 
    Text2D, 
    Text3D
}
