public enum HanoiRobotArmHandlerState
{
    In = 0,
    Out = 1,
    StandBy = 2,
    /// <summary>
    /// The control panels' name for StandBy: the arm waits for the next move.
    /// </summary>
    normal = StandBy,
}
