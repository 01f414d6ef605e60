/// <summary>
/// Three external audio kinds; Music is 0, the default of an unset field.
/// </summary>
public enum ExternalAudioType
{
    Music = 0,
    Narration = 1,
    Voice = 2,
}
