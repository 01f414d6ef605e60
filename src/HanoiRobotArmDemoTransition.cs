/// <summary>
/// None is 0: HanoiRobotArmHandler.demoTransition has no initializer and a demo starts only while it
/// reads None.
/// </summary>
public enum HanoiRobotArmDemoTransition
{
    None = 0,
    DemoIn = 1,
    DemoOut = 2,
}
