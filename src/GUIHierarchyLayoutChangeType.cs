/// <summary>
/// Four values: None, Default, RTL and Size. A zero-initialized field reads as None, not Default.
/// </summary>
public enum GUIHierarchyLayoutChangeType
{
    None = 0,
    Default = 1,
    RTL = 2,
    Size = 3,
}
