/// <summary>
/// Two data formats: Json at 0, the default, and XML at 1.
/// </summary>
public enum DataType
{
    Json = 0,
    XML = 1,
}
