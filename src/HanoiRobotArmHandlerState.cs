public enum HanoiRobotArmHandlerState
{
    In = 0,
    Out = 1,
    StandBy = 2,
    normal = 3,
}
