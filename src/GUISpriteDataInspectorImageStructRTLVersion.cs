/// <summary>
/// Which reading-direction variant of an image a GUISpriteDataInspectorImageStruct stands for. The
/// struct only declares its rtlVersion field and nothing reads a value from it, so no member is
/// named.
/// </summary>
public enum GUISpriteDataInspectorImageStructRTLVersion
{
}
