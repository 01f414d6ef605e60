/// <summary>
/// None is 0, so an unset field refers to neither point.
/// </summary>
public enum PathCurveTransformManagerPointPairReference
{
    None = 0,
    From = 1,
    To = 2,
}
