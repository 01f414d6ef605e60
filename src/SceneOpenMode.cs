/// <summary>
/// How a scene is opened; Default is 0, the value of an unset field.
/// </summary>
public enum SceneOpenMode
{
    Default,
    Related,
    Menu3D,
    FromMenu3D
}
