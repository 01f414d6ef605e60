/// <summary>
/// Two switch types, Focused at 0 and Off at 1; Focused is the default.
/// </summary>
public enum NonPlayerCharacterControllerAttentionSwitchType
{
    Focused = 0,
    Off = 1,
}
