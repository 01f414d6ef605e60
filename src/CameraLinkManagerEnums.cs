/// <summary>
/// Camera switch types and camera modes, defaulting to Match and Controllable.
/// </summary>
public enum CameraLinkManagerSwitchType
{ Match, LinearMatch, ReverseMatch, SolidColorFade, ViewFade, TextureFade }

public enum CameraModes
{ Controllable, Fixed, Freeview, Animated, Walking, ThirdPerson, Surface }
