/// <summary>
/// How transform debug data is drawn: Line (0) or Arrow (1).
/// </summary>
public enum TransformDebuggerDataType
{
    Line,
    Arrow
}
