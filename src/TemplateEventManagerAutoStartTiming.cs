/// <summary>
/// When auto start happens: OnReady (0, the default), OnFadingIn, OnStart.
/// </summary>
public enum TemplateEventManagerAutoStartTiming
{
    OnReady,
    OnFadingIn,
    OnStart
}
