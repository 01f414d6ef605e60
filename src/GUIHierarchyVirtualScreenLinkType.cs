/// <summary>
/// Three link kinds for a virtual screen; CustomUI is 0, so it is the default.
/// </summary>
public enum GUIHierarchyVirtualScreenLinkType
{
    CustomUI = 0,
    Overlay = 1,
    Screen = 2,
}
