/// <summary>
/// Three follow methods, Update, Animation and cameraAttributes, numbered 0 to 2.
/// </summary>
public enum AnimatedCameraFollowMethod
{
    Update = 0,
    Animation = 1,
    cameraAttributes = 2,
}
