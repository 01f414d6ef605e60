/// <summary>
/// Two sending methods, Send at 0 and Broadcast at 1; Send is the default.
/// </summary>
public enum MessageSendingMethod
{
    Send = 0,
    Broadcast = 1,
}
