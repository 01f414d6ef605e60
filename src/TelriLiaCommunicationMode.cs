/// <summary>
/// Off is 0, the value of an unset field; three modes follow.
/// </summary>
public enum TelriLiaCommunicationMode
{
    Off = 0,
    ExternalService = 1,
    InternalService = 2,
    JavaScript = 3,
}
