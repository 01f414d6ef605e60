public enum HanoiRobotArmHandlerMode
{
    Demo = 0,
    Manual = 1,
    Queue = 2,
    /// <summary>
    /// The control panels' name for Manual: the user moves the disks.
    /// </summary>
    normal = Manual,
}
