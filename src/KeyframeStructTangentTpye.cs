/// <summary>
/// Free is 0: a key copied from an engine Keyframe keeps type 0 and its raw tangents, which SetTangents
/// leaves alone only for Free.
/// </summary>
public enum KeyframeStructTangentTpye
{
    Free = 0,
    Flat = 1,
    Linear = 2,
    Constant = 3,
    BrokenLinear = 4,
}
