/// <summary>
/// Window layout data kinds; Content is 0, and Row is 3.
/// </summary>
public enum WindowLayoutDataType
{
    Content,
    Image,
    Label,
    Row
}
