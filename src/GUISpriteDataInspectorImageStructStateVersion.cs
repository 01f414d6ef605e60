/// <summary>
/// Which state variant of an image a GUISpriteDataInspectorImageStruct stands for. The struct only
/// declares its stateVersion field and nothing reads a value from it, so no member is named.
/// </summary>
public enum GUISpriteDataInspectorImageStructStateVersion
{
}
