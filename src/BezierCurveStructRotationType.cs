/// <summary>
/// Rotation options for a Bezier curve structure, defaulting to None.
/// </summary>
public enum BezierCurveStructRotationType { None, RotateAnchors, RotateNormals }
