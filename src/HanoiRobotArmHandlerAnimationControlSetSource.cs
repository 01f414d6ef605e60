/// <summary>
/// Two sources, Queue at 0 and InAndOut at 1; the zero default is Queue.
/// </summary>
public enum HanoiRobotArmHandlerAnimationControlSetSource
{
    Queue = 0,
    InAndOut = 1,
}
