/// <summary>
/// Two link targets, Scene3D at 0 and WebPage at 1; Scene3D is the default.
/// </summary>
public enum LinkType
{
    Scene3D = 0,
    WebPage = 1,
}
