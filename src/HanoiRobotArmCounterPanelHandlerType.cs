/// <summary>
/// The only member is Progress at 0, the value a zero-initialized field takes.
/// </summary>
public enum HanoiRobotArmCounterPanelHandlerType
{
    Progress = 0,
}
