/// <summary>
/// Two modes; Progress is 0, so a zero-initialized field starts in Progress.
/// </summary>
public enum HanoiRobotArmCounterPanelHubMode
{
    Progress = 0,
    StandBy = 1,
}
