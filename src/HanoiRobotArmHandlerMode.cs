public enum HanoiRobotArmHandlerMode
{
    Demo = 0,
    Manual = 1,
    Queue = 2,
    normal = 3,
}
