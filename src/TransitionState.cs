/// <summary>
/// Transition moments; None is 0, and OnCameraArrival is 4.
/// </summary>
public enum TransitionState
{
    None, OnStart, OnFadedIn, OnFadedOut, OnCameraArrival
}
